/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using FenraLix.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features.NeedTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NeedToDetailPage : ContentPage
    {
        public NeedToDetailPage()
        {
            // Creates the controls declared in the page's XAML; without this call the page stays
            // empty.
            this.InitializeComponent();
        }
    }
}
