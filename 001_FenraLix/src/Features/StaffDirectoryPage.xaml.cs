using Xamarin.Forms;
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
		    // The XAML declares these templates empty; their contents are built in code (the nested
		    // template classes and CreateStaffContactView).
		    Resources["ContactPositionTemplate"] = new DataTemplate(new StaffPositionTemplate { root = this }.LoadDataTemplate);
		    Resources["ContactLocationTemplate"] = new DataTemplate(CreateStaffContactView);
		    listView.ItemTemplate = new DataTemplate(new StaffContactTemplate(this).LoadDataTemplate);
	    }
    }
}
