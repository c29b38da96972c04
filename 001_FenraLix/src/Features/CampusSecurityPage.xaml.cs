/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampusSecurityPage : ContentPage
    {
        public CampusSecurityPage()
        {
            // Builds the XAML-defined controls; named elements are unset until this runs.
            this.InitializeComponent();
        }
    }
}
