/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapSelectionPage : ContentPage
    {
        public MapSelectionPage()
        {
            // Builds the XAML-declared controls; it must run before any of them are used.
            InitializeComponent();
        }
    }
}
