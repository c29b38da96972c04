/*
 * Adds one private string field to this partial Grid-derived class.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;
using FenraLix.Extensions;


namespace FenraLix.Features.Bookings
{
    public partial class UC_BookingsSearch : Grid
	{
		/// <summary>
		/// Holds null until some code assigns it.
		/// </summary>
		string backRmName;
	}
}
