/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomizationPage : ContentPage
	{
		public CustomizationPage()
		{
			// Builds the controls declared in XAML; they are unusable before this call.
			InitializeComponent();
		}
	}
}
