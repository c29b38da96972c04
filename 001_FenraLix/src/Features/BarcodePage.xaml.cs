/*
 * Code-behind for a page whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodePage : ContentPage
    {
        public BarcodePage()
        {
            // Builds the XAML-declared controls; without this call the page renders empty.
            this.InitializeComponent();
        }
    }
}
