/*
 * A StackLayout-based view whose layout comes from its XAML, compiled at build time, and whose
 * code only builds that layout when it is constructed.
 */
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using FenraLix.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Frame = FenraLix.Extensions.CustomFrame;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace FenraLix.Features.Courses
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UC_PreviousCourses : StackLayout
	{
        public UC_PreviousCourses()
		{
			// Builds the children declared in the XAML; any named elements stay null until this
			// call.
			InitializeComponent();
		}
    }
}
