// Stand-in for Xamarin.Forms' platform layer (Xamarin.Forms.Platform.Android needs a device): Forms.Init and showing pages in a console. See README.md.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenraLix.Stubs.FormsPlatform
{
    /// <summary>
    /// What Xamarin.Forms.Platform.Android does on a phone, for a console process: <see cref="Init"/> (Forms.Init)
    /// and <see cref="Show"/> (the activity that shows an Application's pages).
    /// </summary>
    public static class ConsolePlatform
    {
        static readonly object s_gate = new object();
        static readonly ConsolePlatformServices s_services = new ConsolePlatformServices();
        static bool s_subscribed;
        static bool s_infoSet;

        static Application s_app;
        static List<Page> s_chain = new List<Page>();
        static readonly List<BindableObject> s_watched = new List<BindableObject>();
        static bool s_refreshing;
        static bool s_dirty;

        /// <summary>Raised when the application asks to quit (Application.Quit).</summary>
        public static event EventHandler QuitRequested;

        /// <summary>True once the application has asked to quit.</summary>
        public static bool IsQuitRequested { get; private set; }

        /// <summary>Forms.Init for this process. Safe to call more than once.</summary>
        public static void Init()
        {
            lock (s_gate)
            {
                Device.PlatformServices = s_services;
                if (!s_infoSet)
                {
                    Device.Info = new ConsoleDeviceInfo();
                    Device.SetIdiom(TargetIdiom.Phone);
                    s_infoSet = true;
                }
                DependencyService.Register<ISystemResourcesProvider, ConsoleSystemResourcesProvider>();
                DependencyService.Register<IDeserializer, ConsolePropertyStore>();
                if (!s_subscribed)
                {
                    ConsoleDialogs.Subscribe();
                    s_subscribed = true;
                }
            }
        }

        /// <summary>
        /// Shows the application as the device's screen: its front page appears now, and from now on whenever
        /// MainPage changes, a NavigationPage pushes or pops, a TabbedPage changes tab or a modal page comes or goes,
        /// the page leaving the front gets Disappearing and the page coming to the front gets Appearing and a line
        /// <c>[page] TypeName "Title"</c> on Console.Out. Showing another application stops showing the previous one
        /// (its front page gets Disappearing). Calling it again for the same application changes nothing.
        /// </summary>
        public static void Show(Application app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            Init();
            lock (s_gate)
            {
                if (s_app != app)
                {
                    Detach();
                    s_app = app;
                    s_chain = new List<Page>();
                    app.PropertyChanged += OnAppPropertyChanged;
                    app.DescendantAdded += OnDescendantAdded;
                    app.ModalPushed += OnModalPushed;
                    app.ModalPopped += OnModalPopped;
                    Attach(app.MainPage);
                    LayOut(app.MainPage);
                    foreach (Page modal in app.NavigationProxy.ModalStack)
                    {
                        Attach(modal);
                        LayOut(modal);
                    }
                }
                Refresh();
            }
        }

        /// <summary>The page at the front of the application (top modal, then down NavigationPage/TabbedPage CurrentPage).</summary>
        public static Page CurrentPage(Application app)
        {
            return FrontChain(app).LastOrDefault();
        }

        /// <summary>The page at the front of Application.Current.</summary>
        public static Page CurrentPage()
        {
            return Application.Current == null ? null : CurrentPage(Application.Current);
        }

        /// <summary>
        /// Gives an element and everything in it a "native view", as the platform's renderers do (IsPlatformEnabled),
        /// so pages outside the application's tree (popups) can lay out and show their pending alerts.
        /// Pages of a shown application get this by themselves.
        /// </summary>
        public static void Attach(Element element)
        {
            if (element == null)
            {
                return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                Attach(child);
            }
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
            }
        }

        internal static void OnQuit()
        {
            IsQuitRequested = true;
            Console.Out.WriteLine("[app] quit");
            QuitRequested?.Invoke(null, EventArgs.Empty);
        }

        static IReadOnlyList<Page> FrontChain(Application app)
        {
            var chain = new List<Page>();
            if (app == null)
            {
                return chain;
            }
            Page page = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        static void Detach()
        {
            if (s_app == null)
            {
                return;
            }
            s_app.PropertyChanged -= OnAppPropertyChanged;
            s_app.DescendantAdded -= OnDescendantAdded;
            s_app.ModalPushed -= OnModalPushed;
            s_app.ModalPopped -= OnModalPopped;
            Watch(new List<Page>());
            List<Page> shown = s_chain;
            s_app = null;
            s_chain = new List<Page>();
            for (int i = shown.Count - 1; i >= 0; i--)
            {
                shown[i].SendDisappearing();
            }
        }

        static void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Page page = ((Application)sender).MainPage;
                Attach(page);
                LayOut(page);
                Refresh();
            }
        }

        static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            Attach(e.Element);
        }

        static void OnModalPushed(object sender, ModalPushedEventArgs e)
        {
            Attach(e.Modal);
            LayOut(e.Modal);
            Refresh();
        }

        static void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            Refresh();
        }

        static void OnContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage")
            {
                Refresh();
            }
        }

        // Root and modal pages fill the screen, as the platform lays them out.
        static void LayOut(Page page)
        {
            if (page != null)
            {
                Size screen = Device.Info.ScaledScreenSize;
                page.Layout(new Rectangle(0, 0, screen.Width, screen.Height));
            }
        }

        // Compares the front chain with the last one: pages that left get Disappearing (innermost first), pages that
        // came get Appearing (outermost first; a container passes Appearing on to its CurrentPage itself, and a page
        // never gets it twice). Changes made by Appearing/Disappearing handlers are handled by the next pass.
        static void Refresh()
        {
            lock (s_gate)
            {
                if (s_refreshing)
                {
                    s_dirty = true;
                    return;
                }
                s_refreshing = true;
                try
                {
                    do
                    {
                        s_dirty = false;
                        RefreshOnce();
                    }
                    while (s_dirty);
                }
                finally
                {
                    s_refreshing = false;
                }
            }
        }

        static void RefreshOnce()
        {
            if (s_app == null)
            {
                return;
            }
            List<Page> old = s_chain;
            List<Page> now = FrontChain(s_app).ToList();
            s_chain = now;
            Watch(now);
            for (int i = old.Count - 1; i >= 0; i--)
            {
                if (!now.Contains(old[i]))
                {
                    old[i].SendDisappearing();
                }
            }
            Page leaf = now.LastOrDefault();
            if (leaf != null && leaf != old.LastOrDefault())
            {
                Console.Out.WriteLine("[page] " + leaf.GetType().Name + " \"" + leaf.Title + "\"");
            }
            foreach (Page page in now)
            {
                if (!old.Contains(page))
                {
                    page.SendAppearing();
                }
            }
        }

        static void Watch(List<Page> chain)
        {
            foreach (BindableObject watched in s_watched)
            {
                watched.PropertyChanged -= OnContainerPropertyChanged;
            }
            s_watched.Clear();
            foreach (Page page in chain)
            {
                if (page is IPageContainer<Page>)
                {
                    page.PropertyChanged += OnContainerPropertyChanged;
                    s_watched.Add(page);
                }
            }
        }
    }
}
