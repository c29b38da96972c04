using Xamarin.Forms.Xaml;

namespace FenraLix.Features.PrintQuota
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Features/PrintQuota/UC_PrintSummary.xaml")]
    public partial class UC_PrintSummary : Xamarin.Forms.StackLayout
    {
        /// <summary>
        /// Content comes from the compiled XAML, so there is nothing to set up in code.
        /// </summary>
        public UC_PrintSummary()
        {
            // Must run first, since named elements from the markup are null until it does.
            this.InitializeComponent();
        }
    }
}
