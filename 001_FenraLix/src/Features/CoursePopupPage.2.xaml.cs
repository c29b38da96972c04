/*
 * Code-behind for the course popup, which is a Rg.Plugins.Popup PopupPage whose constructor only
 * loads its compiled XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;
using Syncfusion.SfChart.XForms;
using FenraLix.Helpers;
using Microsoft.AppCenter.Analytics;

namespace FenraLix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CoursePopupPage : PopupPage
	{
		public CoursePopupPage ()
		{
            InitializeComponent ();
		}
        
    }
}
