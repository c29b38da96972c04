// Stand-in for Syncfusion's SfBarcode (assembly Syncfusion.SfBarcode.XForms, not served here). BarcodePage.xaml
// only declares this xmlns and uses nothing in it; the type gives the namespace. See README.md.
using Xamarin.Forms;

namespace Syncfusion.SfBarcode.XForms
{
    public class SfBarcode : View
    {
    }
}
