using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using FenraLix;
using FenraLix.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(FreshMvvm.FreshTabbedNavigationContainer), typeof(TabbedPageCustomRenderer))]
namespace FenraLix.Droid.CustomRenderers
{
    /// <summary>
    /// Custom Rendere for Handling Tabbed page pop to root behavoir.
    /// </summary>
    public class TabbedPageCustomRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        // Getting a reference on Bottom Navigation Bar.
        private BottomNavigationView _bottomMenuView;

        /// <summary>
        /// Height of the bottom bar before hiding; null means it has not been hidden yet.
        /// </summary>
        private int? _originalTabNavHeight;

        /// <summary>
        /// Getting the Navigation Container (Page).
        /// </summary>
        private FreshMvvm.FreshTabbedNavigationContainer _navigationContainer => Element as FreshMvvm.FreshTabbedNavigationContainer;

        /// <summary>
        /// Hanelding tabbed page nagivation in case being clicked when on navigation stack different then root.
        /// </summary>
        /// <param name="context"></param>
        public TabbedPageCustomRenderer(Context context) : base(context)
        {
            // Hides the bottom bar by setting its height to zero and makes the window full screen.
            // The bar field is read here without a check, so this message must arrive after the
            // bar has been set.
            MessagingCenter.Subscribe<Features.CourseRecordingPageModel>(this, "HideTabNav", (sender) =>
            {
                var layoutParams = _bottomMenuView.LayoutParameters;
                // The current height is saved so that ShowTabNav can put it back. Hiding again
                // while hidden keeps the height saved before.
                if (_originalTabNavHeight == null || layoutParams.Height != 0)
                {
                    _originalTabNavHeight = layoutParams.Height;
                }
                layoutParams.Height = 0;
                _bottomMenuView.LayoutParameters = layoutParams;

                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
            });

            MessagingCenter.Subscribe<Features.CourseRecordingPageModel>(this, "ShowTabNav", (sender) =>
            {
                // If the bar was never hidden, there is no saved height, so it is left unchanged.
                if (_originalTabNavHeight == null)
                {
                    return;
                }

                var layoutParams = _bottomMenuView.LayoutParameters;
                layoutParams.Height = (int)_originalTabNavHeight;
                _bottomMenuView.LayoutParameters = layoutParams;

                // Clears the full-screen flag set by HideTabNav.
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
            });
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            // The bottom placement lays out a RelativeLayout of the pages and then the bar.
            _bottomMenuView = (GetChildAt(0) as Android.Widget.RelativeLayout)?.GetChildAt(1) as BottomNavigationView;
            _bottomMenuView.NavigationItemReselected += BottomNavigationView_NavigationItemReselected;
        }

        /// <summary>
        /// Pop to root stack on tab item click - when navigation stack reached new page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BottomNavigationView_NavigationItemReselected(object sender, BottomNavigationView.NavigationItemReselectedEventArgs e)
        {
            _navigationContainer?.PopToRoot(true);
        }

        /// <summary>
        /// Pop to root when reselected a tab that contains new views in navigation stack.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // On every tab change, a tab whose stack is deeper than its root is popped back to it.
            // This assumes each tab is a NavigationPage.
            if (e.PropertyName.Equals("CurrentPage"))
            {
                var tabbedContainer = sender as FreshMvvm.FreshTabbedNavigationContainer;
                var currentPage = tabbedContainer.CurrentPage as NavigationPage;
                if (currentPage.Navigation.NavigationStack.Count > 1)
                {
                    // Not awaited, so base.OnElementPropertyChanged runs before the pop finishes.
                    currentPage.PopToRootAsync();
                }
            }
            // The base handler runs after the pop has started.
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
