// Stand-in for FreshMvvm (not served here): the members FenraLix calls. See README.md.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// A NavigationPage that registers itself under its name, so SwitchOutRootNavigation(name) can
    /// make it the MainPage and the page models on it push and pop through it.
    /// </summary>
    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        public FreshNavigationContainer(Page page, string navigationServiceName)
            : base(page)
        {
            var pageModel = page.GetModel();
            if (pageModel == null)
            {
                throw new InvalidCastException("BindingContext was not a FreshBasePageModel on this Page");
            }

            pageModel.CurrentNavigationServiceName = navigationServiceName;
            FreshIOC.Container.Register<IFreshNavigationService>(this, navigationServiceName);
        }

        public virtual Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return Navigation.PushModalAsync(new NavigationPage(page), animate);
            }
            return Navigation.PushAsync(page, animate);
        }

        public virtual Task PopPage(bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return Navigation.PopModalAsync(animate);
            }
            return Navigation.PopAsync(animate);
        }

        public Task PopToRoot(bool animate = true)
        {
            return Navigation.PopToRootAsync(animate);
        }

        public void RemovePage(Page page)
        {
            Navigation.RemovePage(page);
        }
    }
}
