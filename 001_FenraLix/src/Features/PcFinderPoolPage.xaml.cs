/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
namespace FenraLix.Features
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PcFinderPoolPage : ContentPage
    {
        public PcFinderPoolPage()
        {
            // Builds the XAML content; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
