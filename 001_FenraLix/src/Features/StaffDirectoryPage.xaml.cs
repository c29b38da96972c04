using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StaffDirectoryPage : Xamarin.Forms.ContentPage
    {
	    public StaffDirectoryPage ()
	    {
		    // Builds the controls declared in this page's XAML, compiled at build time.
		    InitializeComponent ();
	    }
    }
}
