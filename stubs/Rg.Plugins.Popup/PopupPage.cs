// Stand-in for Rg.Plugins.Popup (not served here): the members FenraLix calls. See README.md.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown over the current page by PopupNavigation; the page under it stays in place.
    /// </summary>
    public class PopupPage : ContentPage
    {
    }
}
