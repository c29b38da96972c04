// Stand-in for Syncfusion's SfChipGroup (assembly Syncfusion.Buttons.XForms, not served here): the members
// FenraLix uses. See README.md.
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum SfChipsType
    {
        Input,
        Filter
    }

    /// <summary>
    /// One chip (a Button) per item of ItemsSource, in ChipLayout (a horizontal StackLayout if none is set),
    /// which is the Content. A chip's text is the item's DisplayMemberPath property (else the item's text);
    /// the chip of SelectedItem (two-way) has the selected colours. Clicking a chip (SendClicked) makes its
    /// item the SelectedItem.
    /// </summary>
    public class SfChipGroup : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfChipGroup), null,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).OnItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfChipGroup), null,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).RebuildChips());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfChipGroup), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).RebuildChips());

        /// <summary>
        /// Type is stored but never read here, so Input and Filter chips look and act alike. In
        /// Syncfusion's control, the chip type changes how chips behave and how they are selected.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(SfChipsType), typeof(SfChipGroup), SfChipsType.Input);

        public static readonly BindableProperty ChipLayoutProperty = BindableProperty.Create(nameof(ChipLayout), typeof(Layout<View>), typeof(SfChipGroup), null,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).RebuildChips());

        public static readonly BindableProperty ChipBackgroundColorProperty = BindableProperty.Create(nameof(ChipBackgroundColor), typeof(Color), typeof(SfChipGroup), Color.Default,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).RebuildChips());

        public static readonly BindableProperty ChipTextColorProperty = BindableProperty.Create(nameof(ChipTextColor), typeof(Color), typeof(SfChipGroup), Color.Default,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).RebuildChips());

        public static readonly BindableProperty SelectedChipBackgroundColorProperty = BindableProperty.Create(nameof(SelectedChipBackgroundColor), typeof(Color), typeof(SfChipGroup), Color.Default,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).RebuildChips());

        public static readonly BindableProperty SelectedChipTextColorProperty = BindableProperty.Create(nameof(SelectedChipTextColor), typeof(Color), typeof(SfChipGroup), Color.Default,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).RebuildChips());

        /// <summary>
        /// SelectionIndicatorColor is stored but never read here, so no selection indicator is
        /// drawn. Syncfusion's control uses it to colour the indicator of selected chips.
        /// </summary>
        public static readonly BindableProperty SelectionIndicatorColorProperty = BindableProperty.Create(nameof(SelectionIndicatorColor), typeof(Color), typeof(SfChipGroup), Color.Default);

        private readonly StackLayout defaultLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

        public SfChipGroup()
        {
            Content = defaultLayout;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public SfChipsType Type
        {
            get => (SfChipsType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Layout<View> ChipLayout
        {
            get => (Layout<View>)GetValue(ChipLayoutProperty);
            set => SetValue(ChipLayoutProperty, value);
        }

        public Color ChipBackgroundColor
        {
            get => (Color)GetValue(ChipBackgroundColorProperty);
            set => SetValue(ChipBackgroundColorProperty, value);
        }

        public Color ChipTextColor
        {
            get => (Color)GetValue(ChipTextColorProperty);
            set => SetValue(ChipTextColorProperty, value);
        }

        public Color SelectedChipBackgroundColor
        {
            get => (Color)GetValue(SelectedChipBackgroundColorProperty);
            set => SetValue(SelectedChipBackgroundColorProperty, value);
        }

        public Color SelectedChipTextColor
        {
            get => (Color)GetValue(SelectedChipTextColorProperty);
            set => SetValue(SelectedChipTextColorProperty, value);
        }

        public Color SelectionIndicatorColor
        {
            get => (Color)GetValue(SelectionIndicatorColorProperty);
            set => SetValue(SelectionIndicatorColorProperty, value);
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
            RebuildChips();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildChips();
        }

        private void RebuildChips()
        {
            var layout = ChipLayout ?? defaultLayout;
            if (Content != layout)
            {
                (Content as Layout<View>)?.Children.Clear();
                Content = layout;
            }
            layout.Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            foreach (var item in ItemsSource)
            {
                var chipItem = item;
                var selected = Equals(item, SelectedItem);
                // Each chip is a plain Xamarin.Forms Button rather than Syncfusion's SfChip, so it
                // has only a Button's settings. Only text, the two colour pairs and the click that
                // sets SelectedItem are applied.
                layout.Children.Add(new Button
                {
                    BindingContext = item,
                    Text = DisplayText(item),
                    BackgroundColor = selected ? SelectedChipBackgroundColor : ChipBackgroundColor,
                    TextColor = selected ? SelectedChipTextColor : ChipTextColor,
                    Command = new Command(() => SelectedItem = chipItem)
                });
            }
        }

        private string DisplayText(object item)
        {
            var path = DisplayMemberPath;
            if (item != null && !string.IsNullOrEmpty(path))
            {
                var property = item.GetType().GetRuntimeProperty(path);
                if (property != null)
                {
                    return property.GetValue(item)?.ToString();
                }
            }
            return item?.ToString();
        }
    }
}
