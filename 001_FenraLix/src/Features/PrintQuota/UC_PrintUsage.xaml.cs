/*
 * Code-behind for a StackLayout whose content comes from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.PrintQuota
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UC_PrintUsage : StackLayout
	{
		public UC_PrintUsage()
		{
			// Builds the child views declared in the paired XAML file.
			InitializeComponent();
		}
	}
}
