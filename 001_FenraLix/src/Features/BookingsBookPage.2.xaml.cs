using System.CodeDom.Compiler;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
	public partial class BookingsBookPage: ContentPage {
	    [GeneratedCode ("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
	    ContentPage BookingsBookPagex;
	    
	    [GeneratedCode ("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
	    SfListView cellsListView;
	    
	    void __InitComponentRuntime ()
	    {
	        this.LoadFromXaml (typeof (BookingsBookPage));
	        BookingsBookPagex = this.FindByName<ContentPage> ("BookingsBookPagex");
	        cellsListView = this.FindByName<SfListView> ("cellsListView");
	    }
	}
}
