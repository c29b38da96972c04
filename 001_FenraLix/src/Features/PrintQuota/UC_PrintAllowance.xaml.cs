/*
 * StackLayout view compiled from XAML, whose constructor only loads the children declared in
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.PrintQuota
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_PrintAllowance : StackLayout
    {
        public UC_PrintAllowance()
        {
            // Without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
