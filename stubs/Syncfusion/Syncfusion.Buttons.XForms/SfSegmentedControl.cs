// Stand-in for Syncfusion's SfSegmentedControl (assembly Syncfusion.Buttons.XForms, not served here): the
// members FenraLix uses. See README.md.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SelectionIndicatorSettings : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SelectionIndicatorSettings), 0d);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    /// <summary>
    /// One Label per item of ItemsSource, side by side; the label at SelectedIndex (two-way) has
    /// SelectionTextColor, the others FontColor. Tapping a label (its TapGestureRecognizer) selects it.
    /// </summary>
    public class SfSegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl), null,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).OnItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).RebuildSegments());

        /// <summary>
        /// VisibleSegmentsCount is stored but never read here, so every item gets a segment and all
        /// of them share one row. In Syncfusion's control, it sets how many segments fit in the
        /// visible width.
        /// </summary>
        public static readonly BindableProperty VisibleSegmentsCountProperty = BindableProperty.Create(nameof(VisibleSegmentsCount), typeof(int), typeof(SfSegmentedControl), 0);

        public static readonly BindableProperty SelectionTextColorProperty = BindableProperty.Create(nameof(SelectionTextColor), typeof(Color), typeof(SfSegmentedControl), Color.Default,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).RebuildSegments());

        public static readonly BindableProperty FontColorProperty = BindableProperty.Create(nameof(FontColor), typeof(Color), typeof(SfSegmentedControl), Color.Default,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).RebuildSegments());

        /// <summary>
        /// SegmentBackgroundColor, BorderThickness, CornerRadius, SegmentCornerRadius,
        /// SegmentHeight and SelectionIndicatorSettings are stored here but never read by
        /// RebuildSegments, so none of them changes how the segments look. Syncfusion's control
        /// draws with them, including a selection indicator behind the selected segment.
        /// </summary>
        public static readonly BindableProperty SegmentBackgroundColorProperty = BindableProperty.Create(nameof(SegmentBackgroundColor), typeof(Color), typeof(SfSegmentedControl), Color.Default);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(SfSegmentedControl), 0d);

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfSegmentedControl), 0d);

        public static readonly BindableProperty SegmentCornerRadiusProperty = BindableProperty.Create(nameof(SegmentCornerRadius), typeof(double), typeof(SfSegmentedControl), 0d);

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SfSegmentedControl), null,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).RebuildSegments());

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfSegmentedControl), 14d,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).RebuildSegments());

        public static readonly BindableProperty SegmentHeightProperty = BindableProperty.Create(nameof(SegmentHeight), typeof(double), typeof(SfSegmentedControl), 40d);

        public static readonly BindableProperty SelectionIndicatorSettingsProperty = BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), typeof(SfSegmentedControl), null);

        private readonly StackLayout segments = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public SfSegmentedControl()
        {
            Content = segments;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public int VisibleSegmentsCount
        {
            get => (int)GetValue(VisibleSegmentsCountProperty);
            set => SetValue(VisibleSegmentsCountProperty, value);
        }

        public Color SelectionTextColor
        {
            get => (Color)GetValue(SelectionTextColorProperty);
            set => SetValue(SelectionTextColorProperty, value);
        }

        public Color FontColor
        {
            get => (Color)GetValue(FontColorProperty);
            set => SetValue(FontColorProperty, value);
        }

        public Color SegmentBackgroundColor
        {
            get => (Color)GetValue(SegmentBackgroundColorProperty);
            set => SetValue(SegmentBackgroundColorProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double SegmentCornerRadius
        {
            get => (double)GetValue(SegmentCornerRadiusProperty);
            set => SetValue(SegmentCornerRadiusProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double SegmentHeight
        {
            get => (double)GetValue(SegmentHeightProperty);
            set => SetValue(SegmentHeightProperty, value);
        }

        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty);
            set => SetValue(SelectionIndicatorSettingsProperty, value);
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
            RebuildSegments();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildSegments();
        }

        private void RebuildSegments()
        {
            segments.Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            var index = 0;
            foreach (var item in ItemsSource)
            {
                var segmentIndex = index;
                // Each segment is a plain Label with no background or border of its own. The
                // selected segment is marked only by SelectionTextColor, not by any drawn
                // indicator.
                var label = new Label
                {
                    BindingContext = item,
                    Text = item?.ToString(),
                    TextColor = segmentIndex == SelectedIndex ? SelectionTextColor : FontColor,
                    FontFamily = FontFamily,
                    FontSize = FontSize,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedIndex = segmentIndex) });
                segments.Children.Add(label);
                index++;
            }
        }
    }
}
