using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Bookings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_BookingsSearch : Grid
    {
        /// <summary>
        /// Creates the view; XAML content exists only after InitializeComponent runs.
        /// </summary>
        public UC_BookingsSearch()
        {
            // Must run before any named XAML element is accessed.
            InitializeComponent();                 
        }
    }
}
