/*
 * A Grid-based view whose content is defined in its build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.Bookings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_MyBookings : Grid
    {
        public UC_MyBookings()
        {
            // Loads the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
