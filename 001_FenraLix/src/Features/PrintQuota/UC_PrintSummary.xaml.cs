using Xamarin.Forms.Xaml;

namespace FenraLix.Features.PrintQuota
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_PrintSummary : Xamarin.Forms.StackLayout
    {
        /// <summary>
        /// The usage row template comes from the compiled XAML; BuildSummary builds the rest in code.
        /// </summary>
        public UC_PrintSummary()
        {
            // Must run first, since named elements from the markup are null until it does.
            this.InitializeComponent();
            // The rest of the view (quota, chart, usage and allowance lists) is built in code.
            BuildSummary();
        }
    }
}
