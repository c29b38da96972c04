/*
 * Xamarin.Forms stack layout whose compiled XAML markup is loaded when it is constructed.
 */
namespace FenraLix.Features.Assessments
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UC_UpcomingAssessments : global::Xamarin.Forms.StackLayout
	{
		public UC_UpcomingAssessments()
		{
			// Without this call, the child views declared in the markup are never created.
			InitializeComponent();
		}
	}
}
