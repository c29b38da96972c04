// Stand-in for FreshMvvm (not served here): the members FenraLix calls. See README.md.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// A TabbedPage whose tabs are NavigationPages, each holding one page model's page. It
    /// registers itself under its name; pushes and pops go to the selected tab's stack.
    /// </summary>
    public class FreshTabbedNavigationContainer : TabbedPage, IFreshNavigationService
    {
        public FreshTabbedNavigationContainer(string navigationServiceName)
        {
            NavigationServiceName = navigationServiceName;
            FreshIOC.Container.Register<IFreshNavigationService>(this, navigationServiceName);
        }

        public string NavigationServiceName { get; }

        /// <summary>
        /// Resolves T's page with data, puts it in a NavigationPage titled title with the icon, adds
        /// it as a tab and returns that NavigationPage.
        /// </summary>
        public virtual Page AddTab<T>(string title, string icon, object data = null) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            page.GetModel().CurrentNavigationServiceName = NavigationServiceName;

            var container = new NavigationPage(page) { Title = title };
            if (!string.IsNullOrWhiteSpace(icon))
            {
                container.IconImageSource = icon;
            }
            Children.Add(container);
            return container;
        }

        public virtual Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return CurrentPage.Navigation.PushModalAsync(new NavigationPage(page), animate);
            }
            return CurrentPage.Navigation.PushAsync(page, animate);
        }

        public virtual Task PopPage(bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return CurrentPage.Navigation.PopModalAsync(animate);
            }
            return CurrentPage.Navigation.PopAsync(animate);
        }

        public Task PopToRoot(bool animate = true)
        {
            return CurrentPage.Navigation.PopToRootAsync(animate);
        }

        public void RemovePage(Page page)
        {
            CurrentPage.Navigation.RemovePage(page);
        }
    }
}
