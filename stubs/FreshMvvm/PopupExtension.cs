// Stand-in for FreshMvvm.Popups (not served here): the members FenraLix calls, in namespace FreshMvvm
// where their callers look. See README.md.
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace FreshMvvm
{
    public static class PopupExtension
    {
        /// <summary>
        /// Resolves T, builds its page (which must be a PopupPage) with data and shows it through
        /// PopupNavigation. The popup's model navigates on the caller's container.
        /// </summary>
        public static async Task PushPopupPageModel<T>(this IPageModelCoreMethods coreMethods, object data = null, bool animate = true)
            where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            if (coreMethods is PageModelCoreMethods current)
            {
                pageModel.CurrentNavigationServiceName = current.CurrentPageModel.CurrentNavigationServiceName;
            }

            var page = FreshPageModelResolver.ResolvePageModel(data, pageModel);
            if (!(page is PopupPage popup))
            {
                throw new InvalidOperationException($"{page.GetType().FullName} is not a PopupPage.");
            }
            await PopupNavigation.Instance.PushAsync(popup, animate);
        }

        public static Task PopPopupPageModel(this IPageModelCoreMethods coreMethods, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }

        public static Task PopAllPopups(this IPageModelCoreMethods coreMethods, bool animate = true)
        {
            return PopupNavigation.Instance.PopAllAsync(animate);
        }
    }
}
