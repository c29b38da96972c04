/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using FenraLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StaffDirectoryPage : ContentPage
	{
		public StaffDirectoryPage()
		{
			// Loads the XAML layout; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
