/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Biometrics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BiometricsPage : ContentPage
    {
        public BiometricsPage()
        {
            InitializeComponent();
        }
    }
}
