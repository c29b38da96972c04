// Stand-in for FreshMvvm (not served here): the members FenraLix calls. See README.md.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// A navigation container, registered in FreshIOC under its name.
    /// </summary>
    public interface IFreshNavigationService
    {
        Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true);

        Task PopPage(bool modal = false, bool animate = true);

        Task PopToRoot(bool animate = true);

        /// <summary>
        /// Removes a page that is on this container's stack without popping the pages above it.
        /// </summary>
        void RemovePage(Page page);
    }
}
