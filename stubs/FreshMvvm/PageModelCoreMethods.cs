// Stand-in for FreshMvvm (not served here): the members FenraLix calls. See README.md.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;

        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;

        Task PopPageModel(bool modal = false, bool animate = true);

        Task PopToRoot(bool animate);

        void SwitchOutRootNavigation(string navigationServiceName);

        void RemoveFromNavigation();
    }

    /// <summary>
    /// Navigation for one page model: it works on the container registered under the page
    /// model's CurrentNavigationServiceName.
    /// </summary>
    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        private readonly Page _currentPage;

        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel)
        {
            _currentPage = currentPage;
            CurrentPageModel = pageModel;
        }

        internal FreshBasePageModel CurrentPageModel { get; }

        /// <summary>
        /// Resolves T (constructor injection), gives it this model's navigation container, builds
        /// its page with data (Init runs) and pushes it on that container.
        /// </summary>
        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            pageModel.CurrentNavigationServiceName = CurrentPageModel.CurrentNavigationServiceName;
            var page = FreshPageModelResolver.ResolvePageModel(data, pageModel);
            await NavigationService().PushPage(page, pageModel, modal, animate);
        }

        public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel
        {
            return PushPageModel<T>(null, false, animate);
        }

        public Task PopPageModel(bool modal = false, bool animate = true)
        {
            return NavigationService().PopPage(modal, animate);
        }

        public Task PopToRoot(bool animate)
        {
            return NavigationService().PopToRoot(animate);
        }

        /// <summary>
        /// Makes the container registered under the name the application's MainPage.
        /// </summary>
        public void SwitchOutRootNavigation(string navigationServiceName)
        {
            var navigation = FreshIOC.Container.Resolve<IFreshNavigationService>(navigationServiceName);
            if (!(navigation is Page page))
            {
                throw new InvalidOperationException($"The navigation service '{navigationServiceName}' is not a Page.");
            }
            Application.Current.MainPage = page;
        }

        /// <summary>
        /// Takes this model's page off its container's stack (the page pushed after it stays).
        /// </summary>
        public void RemoveFromNavigation()
        {
            NavigationService().RemovePage(_currentPage);
        }

        private IFreshNavigationService NavigationService()
        {
            return FreshIOC.Container.Resolve<IFreshNavigationService>(CurrentPageModel.CurrentNavigationServiceName);
        }
    }
}
