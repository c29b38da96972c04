/*
 * A Xamarin.Forms page whose constructor only loads its layout from XAML compiled at build time.
 */
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapsPdfPage : ContentPage
    {
        public MapsPdfPage()
        {
            // Named XAML elements stay unset until this call builds them.
            InitializeComponent();
        }
    }
}
