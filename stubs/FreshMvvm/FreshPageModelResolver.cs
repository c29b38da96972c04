// Stand-in for FreshMvvm (not served here): the members FenraLix calls. See README.md.
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// Builds the page for a page model: XxxPageModel -> XxxPage, same namespace and assembly.
    /// </summary>
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>() where T : FreshBasePageModel
        {
            return ResolvePageModel<T>(null);
        }

        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            return ResolvePageModel(initData, pageModel);
        }

        /// <summary>
        /// Creates the page (by its constructor, through FreshIOC), then binds the page model: its
        /// page events, CurrentPage and CoreMethods, Init(initData), and last the BindingContext.
        /// </summary>
        internal static Page ResolvePageModel(object initData, FreshBasePageModel pageModel)
        {
            var pageType = GetPageType(pageModel.GetType());
            var page = (Page)FreshIOC.Container.Resolve(pageType);

            pageModel.WireEvents(page);
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            return page;
        }

        internal static Type GetPageType(Type pageModelType)
        {
            var name = pageModelType.FullName;
            if (!name.EndsWith("PageModel", StringComparison.Ordinal))
            {
                throw new InvalidOperationException($"{name} is not named XxxPageModel, so it has no XxxPage.");
            }

            var pageName = name.Substring(0, name.Length - "Model".Length);
            var pageType = pageModelType.Assembly.GetType(pageName);
            if (pageType == null || !typeof(Page).IsAssignableFrom(pageType))
            {
                throw new InvalidOperationException($"No page {pageName} for {name} in {pageModelType.Assembly.GetName().Name}.");
            }
            return pageType;
        }

        /// <summary>
        /// The page model bound to a page, or null.
        /// </summary>
        internal static FreshBasePageModel GetModel(this Page page)
        {
            return page?.BindingContext as FreshBasePageModel;
        }
    }
}
