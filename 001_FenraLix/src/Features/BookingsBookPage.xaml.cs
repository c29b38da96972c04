/*
 * Code-behind page whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingsBookPage : ContentPage
    {
        public BookingsBookPage()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
