// Stand-in for Syncfusion's LightTheme (assembly Syncfusion.Core.XForms, not served here): the theme
// dictionary CalendarPage.xaml merges. See README.md.
using Xamarin.Forms;

namespace Syncfusion.XForms.Themes
{
    /// <summary>The controls' theme resources; the stand-in controls read none, so it is empty.</summary>
    public class LightTheme : ResourceDictionary
    {
    }
}
