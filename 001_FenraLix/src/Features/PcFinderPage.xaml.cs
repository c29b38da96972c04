/*
 * Code-behind for a Xamarin.Forms content page whose layout is declared in XAML compiled at build
 * time.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PcFinderPage : ContentPage
    {
        #region Constructors

        public PcFinderPage()
        {
            // Builds the XAML-declared controls, so named elements are null until this call.
            InitializeComponent();
        }
        #endregion
    }
}
