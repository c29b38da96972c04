/*
 * Backs a Xamarin.Forms page whose layout is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingsPage : ContentPage
    {
        public BookingsPage()
        {
            // Builds the XAML layout; controls named in XAML stay null until it runs.
            InitializeComponent();
        }
    }
}
