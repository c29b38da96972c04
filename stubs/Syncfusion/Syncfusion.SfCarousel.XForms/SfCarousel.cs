// Stand-in for Syncfusion's SfCarousel (assembly Syncfusion.SfCarousel.XForms, not served here): the members
// FenraLix uses. See README.md.
using System.Collections;
using System.Collections.Specialized;
using Syncfusion.StandIn;
using Xamarin.Forms;

namespace Syncfusion.SfCarousel.XForms
{
    public enum ViewMode
    {
        Default,
        Linear
    }

    /// <summary>
    /// A ContentView holding a row of item views, one per item of ItemsSource, made from ItemTemplate
    /// (BindingContext the item) and sized ItemWidth x ItemHeight, ItemSpacing apart. With AllowLoadMore
    /// only the first LoadMoreItemsCount items are shown, followed by LoadMoreView while more remain.
    /// The row is made again when the collection changes.
    /// </summary>
    public class SfCarousel : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfCarousel), null,
            propertyChanged: (b, o, n) => ((SfCarousel)b).OnItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfCarousel), null,
            propertyChanged: (b, o, n) => ((SfCarousel)b).RebuildViews());

        /// <summary>
        /// ViewMode is only stored in this stub: BuildViews always lays the items out in one flat
        /// horizontal row, whatever its value. SfCarousel uses it to choose between its default
        /// rotated arrangement and a straight linear one.
        /// </summary>
        public static readonly BindableProperty ViewModeProperty = BindableProperty.Create(nameof(ViewMode), typeof(ViewMode), typeof(SfCarousel), ViewMode.Default);

        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(int), typeof(SfCarousel), 0,
            propertyChanged: (b, o, n) => ((SfCarousel)b).row.Spacing = (int)n);

        public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(nameof(ItemWidth), typeof(int), typeof(SfCarousel), 150,
            propertyChanged: (b, o, n) => ((SfCarousel)b).RebuildViews());

        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(int), typeof(SfCarousel), 300,
            propertyChanged: (b, o, n) => ((SfCarousel)b).RebuildViews());

        public static readonly BindableProperty AllowLoadMoreProperty = BindableProperty.Create(nameof(AllowLoadMore), typeof(bool), typeof(SfCarousel), false,
            propertyChanged: (b, o, n) => ((SfCarousel)b).RebuildViews());

        public static readonly BindableProperty LoadMoreItemsCountProperty = BindableProperty.Create(nameof(LoadMoreItemsCount), typeof(int), typeof(SfCarousel), 3,
            propertyChanged: (b, o, n) => ((SfCarousel)b).ResetShownCount());

        public static readonly BindableProperty LoadMoreViewProperty = BindableProperty.Create(nameof(LoadMoreView), typeof(View), typeof(SfCarousel), null,
            propertyChanged: (b, o, n) => ((SfCarousel)b).RebuildViews());

        private readonly StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        /// <summary>
        /// This stub sets shownCount only from LoadMoreItemsCount and never raises it, so no more
        /// items appear after the first LoadMoreItemsCount. In SfCarousel, tapping LoadMoreView
        /// loads the next LoadMoreItemsCount items.
        /// </summary>
        private int shownCount;

        public SfCarousel()
        {
            Content = row;
            ResetShownCount();
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ViewMode ViewMode
        {
            get => (ViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public int ItemSpacing
        {
            get => (int)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public int ItemWidth
        {
            get => (int)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        public int ItemHeight
        {
            get => (int)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public bool AllowLoadMore
        {
            get => (bool)GetValue(AllowLoadMoreProperty);
            set => SetValue(AllowLoadMoreProperty, value);
        }

        public int LoadMoreItemsCount
        {
            get => (int)GetValue(LoadMoreItemsCountProperty);
            set => SetValue(LoadMoreItemsCountProperty, value);
        }

        public View LoadMoreView
        {
            get => (View)GetValue(LoadMoreViewProperty);
            set => SetValue(LoadMoreViewProperty, value);
        }

        private void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnItemsCollectionChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += OnItemsCollectionChanged;
            }
            ResetShownCount();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildViews();
        }

        private void ResetShownCount()
        {
            shownCount = LoadMoreItemsCount;
            RebuildViews();
        }

        private bool rebuildPending;

        /// <summary>
        /// As on a device, the item views are made when the carousel is next laid out, after the work
        /// that is running on the main thread.
        /// </summary>
        private void RebuildViews()
        {
            if (rebuildPending)
            {
                return;
            }
            rebuildPending = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                rebuildPending = false;
                BuildViews();
            });
        }

        private void BuildViews()
        {
            row.Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            var index = 0;
            var more = false;
            foreach (var item in ItemsSource)
            {
                if (AllowLoadMore && index >= shownCount)
                {
                    more = true;
                    break;
                }
                var view = TemplateViews.Create(ItemTemplate, item, this);
                if (view != null)
                {
                    view.WidthRequest = ItemWidth;
                    view.HeightRequest = ItemHeight;
                    row.Children.Add(view);
                }
                index++;
            }
            if (more && LoadMoreView != null)
            {
                row.Children.Add(LoadMoreView);
            }
        }
    }
}
