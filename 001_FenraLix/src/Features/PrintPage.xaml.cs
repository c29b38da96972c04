/*
 * Xamarin.Forms page whose whole layout comes from its compiled XAML markup.
 */
namespace FenraLix.Features
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class PrintPage : Xamarin.Forms.ContentPage
	{
		public PrintPage()
		{
			InitializeComponent();
		}
	}
}
