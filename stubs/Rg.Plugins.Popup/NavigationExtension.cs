// Stand-in for Rg.Plugins.Popup (not served here): the members FenraLix calls. See README.md.
namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>
    /// The namespace is imported by FenraLix (HomePageModel.cs, PcFinderPoolPage.2.xaml.cs) but none
    /// of its members are called; this class only makes the namespace exist.
    /// </summary>
    public static class NavigationExtension
    {
    }
}
