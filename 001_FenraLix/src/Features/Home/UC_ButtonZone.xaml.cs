/*
 * Backs a grid whose layout comes from XAML compiled at build time, loaded when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace FenraLix.Features.Home
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UC_ButtonZone : Grid
	{
		public UC_ButtonZone()
		{
			InitializeComponent();
		}
	}
}
