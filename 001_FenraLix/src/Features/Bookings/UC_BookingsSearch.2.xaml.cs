using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenraLix.ViewModels.Bookings;
using FenraLix.Services.Bookings;

using BralaLio.Mobile.Features.Bookings;
using Xamarin.Essentials;
using FenraLix.Extensions;


namespace FenraLix.Features.Bookings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UC_BookingsSearch : Grid
	{
		string backRmName;

		public UC_BookingsSearch ()
		{
			// InitializeComponent builds the XAML children, so named elements stay null until it
			// runs; keep it first.
			InitializeComponent ();
		}

	}
}
