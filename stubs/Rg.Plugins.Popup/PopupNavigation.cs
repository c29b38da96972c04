// Stand-in for Rg.Plugins.Popup (not served here): the members FenraLix calls. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly IPopupNavigation Implementation = new PopupNavigationImpl();

        public static IPopupNavigation Instance => Implementation;
    }

    /// <summary>
    /// The popup stack (errors come back as faulted tasks, as the callers do not always await). A pushed popup gets Appearing and a popped one Disappearing, as the
    /// platform layer does on a device; the page under the popups gets neither.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly object _gate = new object();
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_gate)
                {
                    return _stack.ToList();
                }
            }
        }

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            lock (_gate)
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                }
                _stack.Add(page);
            }

            // The popup is laid over the main page, so it looks up resources through it.
            if (page.Parent == null && Application.Current != null)
            {
                page.Parent = (Element)Application.Current.MainPage ?? Application.Current;
            }

            ((IPageController)page).SendAppearing();
        }

        public async Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_gate)
            {
                if (_stack.Count == 0)
                {
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                }
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }

            Close(page);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            List<PopupPage> pages;
            lock (_gate)
            {
                if (_stack.Count == 0)
                {
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                }
                pages = _stack.ToList();
                _stack.Clear();
            }

            for (var i = pages.Count - 1; i >= 0; i--)
            {
                Close(pages[i]);
            }
        }

        private static void Close(PopupPage page)
        {
            ((IPageController)page).SendDisappearing();
            page.Parent = null;
        }
    }
}
