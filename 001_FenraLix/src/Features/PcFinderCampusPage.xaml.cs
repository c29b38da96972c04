using Syncfusion.ListView.XForms;
using FenraLix.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PcFinderCampusPage : ContentPage
    {
        public PcFinderCampusPage()
        {
            // Builds the controls declared in this page's build-time compiled XAML; named elements
            // are usable only after this call.
            InitializeComponent();
        }
    }
}
