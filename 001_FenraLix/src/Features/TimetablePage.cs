/*
 * A XAML-compiled page whose constructor only builds the layout declared in its markup.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimetablePage : ContentPage
    {
        public TimetablePage()
        {
            // Creates the controls declared in XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
