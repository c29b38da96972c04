/*
 * Code-behind for a XAML-defined page that adds no behavior beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersionCheckPage : ContentPage
	{
		public VersionCheckPage ()
		{
			// Builds the page's XAML controls; elements named in the XAML stay null until this
			// runs.
			InitializeComponent ();
		}
	}
}
