// Stand-in for Xamarin.Forms.Platform.Android.AppCompat (needs a device): the frame and tabbed page renderers the 002 renderers derive from. See README.md.
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using AFrameLayout = Android.Widget.FrameLayout;
using ARelativeLayout = Android.Widget.RelativeLayout;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>Draws a Frame; it starts with no elevation.</summary>
    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// Draws a TabbedPage. With its toolbar placed at the bottom (the Android platform-specific), its view
    /// holds a RelativeLayout of the pages' FrameLayout and a BottomNavigationView, whose selected item
    /// (the tab's index) follows CurrentPage.
    /// </summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        private BottomNavigationView _bottomNavigationView;

        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && _bottomNavigationView == null
                && AndroidSpecific.TabbedPage.GetToolbarPlacement(e.NewElement) == AndroidSpecific.ToolbarPlacement.Bottom)
            {
                var layout = new ARelativeLayout(Context);
                layout.AddView(new AFrameLayout(Context));
                _bottomNavigationView = new BottomNavigationView(Context)
                {
                    LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent)
                };
                layout.AddView(_bottomNavigationView);
                AddView(layout);
            }
            UpdateSelectedItem();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(TabbedPage.CurrentPage))
            {
                UpdateSelectedItem();
            }
        }

        private void UpdateSelectedItem()
        {
            int index = Element == null ? -1 : Element.Children.IndexOf(Element.CurrentPage);
            if (_bottomNavigationView != null && index >= 0 && _bottomNavigationView.SelectedItemId != index)
            {
                _bottomNavigationView.SelectedItemId = index;
            }
        }
    }
}
