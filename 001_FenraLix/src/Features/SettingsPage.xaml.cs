/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from XAML at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            // Builds the XAML-declared controls, so it must run before code uses them.
            InitializeComponent();
        }
    }
}
