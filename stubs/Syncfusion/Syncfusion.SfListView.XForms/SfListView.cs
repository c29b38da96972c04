// Stand-in for Syncfusion's SfListView (assembly Syncfusion.SfListView.XForms, not served here): the members
// FenraLix uses. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Syncfusion.DataSource.Extensions;
using Syncfusion.StandIn;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// A list whose children are one view per entry of its DataSource's DisplayItems: a group header made
    /// from GroupHeaderTemplate (BindingContext the GroupResult) when the DataSource groups, and an item view
    /// made from ItemTemplate, or SelectedItemTemplate while the item is selected (BindingContext the item).
    /// ItemsSource is the DataSource's Source; the views are made again when the collection, the templates,
    /// the DataSource or (with a SelectedItemTemplate) the selection change. ItemSpacing, ItemSize,
    /// GroupHeaderSize, AutoFitMode and LayoutManager are kept for the platform; the children are stacked.
    /// A new ItemsSource drops from SelectedItems the items it does not hold.
    /// </summary>
    public class SfListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged());

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).RebuildViews());

        public static readonly BindableProperty SelectedItemTemplateProperty = BindableProperty.Create(nameof(SelectedItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).RebuildViews());

        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).RebuildViews());

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(Syncfusion.DataSource.DataSource), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).OnDataSourceChanged((Syncfusion.DataSource.DataSource)o, (Syncfusion.DataSource.DataSource)n));

        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<object>), typeof(SfListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfListView)b).OnSelectedItemsChanged((ObservableCollection<object>)o, (ObservableCollection<object>)n));

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView), null);

        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);

        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 40d);

        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));

        public static readonly BindableProperty GroupHeaderSizeProperty = BindableProperty.Create(nameof(GroupHeaderSize), typeof(double), typeof(SfListView), 40d);

        public static readonly BindableProperty AllowGroupExpandCollapseProperty = BindableProperty.Create(nameof(AllowGroupExpandCollapse), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty LayoutManagerProperty = BindableProperty.Create(nameof(LayoutManager), typeof(LayoutBase), typeof(SfListView), null);

        private bool selecting;

        public SfListView()
        {
            Spacing = 0;
            SelectedItems = new ObservableCollection<object>();
            DataSource = new Syncfusion.DataSource.DataSource();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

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

        public DataTemplate SelectedItemTemplate
        {
            get => (DataTemplate)GetValue(SelectedItemTemplateProperty);
            set => SetValue(SelectedItemTemplateProperty, value);
        }

        public DataTemplate GroupHeaderTemplate
        {
            get => (DataTemplate)GetValue(GroupHeaderTemplateProperty);
            set => SetValue(GroupHeaderTemplateProperty, value);
        }

        /// <summary>Sorts and groups ItemsSource; a new list has one with no descriptors.</summary>
        public Syncfusion.DataSource.DataSource DataSource
        {
            get => (Syncfusion.DataSource.DataSource)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public ObservableCollection<object> SelectedItems
        {
            get => (ObservableCollection<object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>Run on a tap with the ItemTappedEventArgs as its parameter.</summary>
        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitModeProperty);
            set => SetValue(AutoFitModeProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public Thickness ItemSpacing
        {
            get => (Thickness)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public double GroupHeaderSize
        {
            get => (double)GetValue(GroupHeaderSizeProperty);
            set => SetValue(GroupHeaderSizeProperty, value);
        }

        /// <summary>Whether tapping a group header expands or collapses the group.</summary>
        public bool AllowGroupExpandCollapse
        {
            get => (bool)GetValue(AllowGroupExpandCollapseProperty);
            set => SetValue(AllowGroupExpandCollapseProperty, value);
        }

        public LayoutBase LayoutManager
        {
            get => (LayoutBase)GetValue(LayoutManagerProperty);
            set => SetValue(LayoutManagerProperty, value);
        }

        /// <summary>
        /// Stands in for the platform's touch handling: the user taps the row showing <paramref name="item"/>,
        /// a record of ItemsSource or a GroupResult (group header) of the DataSource. Raises ItemTapped, then
        /// runs TapCommand with the same ItemTappedEventArgs (ItemData the item, ItemType Record or GroupHeader)
        /// if it can execute. A group header then expands or collapses when AllowGroupExpandCollapse; a record
        /// is then selected as by SelectItem.
        /// </summary>
        public void TapItem(object item)
        {
            var group = item as GroupResult;
            var args = new ItemTappedEventArgs
            {
                ItemData = item,
                ItemType = group != null ? ItemType.GroupHeader : ItemType.Record
            };
            ItemTapped?.Invoke(this, args);
            var command = TapCommand;
            if (command != null && command.CanExecute(args))
            {
                command.Execute(args);
            }
            if (group != null)
            {
                if (AllowGroupExpandCollapse)
                {
                    group.IsExpand = !group.IsExpand;
                }
            }
            else
            {
                SelectItem(item);
            }
        }

        /// <summary>
        /// Stands in for the user selecting the row of <paramref name="item"/> (a record). Nothing happens with
        /// SelectionMode None. Single selects it in place of the selection (no change if already selected);
        /// Multiple adds it, or removes it if selected. SelectionChanging comes first and may Cancel; then
        /// SelectedItems (the same collection, changed in place) is updated and SelectionChanged is raised.
        /// </summary>
        public void SelectItem(object item)
        {
            var mode = SelectionMode;
            if (mode == SelectionMode.None || item == null || item is GroupResult)
            {
                return;
            }
            var selected = SelectedItems;
            if (selected == null)
            {
                selected = new ObservableCollection<object>();
                SelectedItems = selected;
            }
            var isSelected = selected.Contains(item);
            var added = new List<object>();
            var removed = new List<object>();
            if (mode == SelectionMode.Multiple)
            {
                (isSelected ? removed : added).Add(item);
            }
            else if (isSelected)
            {
                return;
            }
            else
            {
                removed.AddRange(selected);
                added.Add(item);
            }

            var changing = new ItemSelectionChangingEventArgs { AddedItems = added.AsReadOnly() };
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel)
            {
                return;
            }

            selecting = true;
            try
            {
                foreach (var entry in removed)
                {
                    selected.Remove(entry);
                }
                foreach (var entry in added)
                {
                    selected.Add(entry);
                }
            }
            finally
            {
                selecting = false;
            }
            if (SelectedItemTemplate != null)
            {
                RebuildViews();
            }
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
        }

        private void OnItemsSourceChanged()
        {
            if (DataSource != null)
            {
                DataSource.Source = ItemsSource;
            }
            // Selected items that are not rows of the new source leave the selection, in place.
            var selected = SelectedItems;
            var rows = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var gone = selected?.Where(item => !rows.Contains(item)).ToList() ?? new List<object>();
            foreach (var item in gone)
            {
                selected.Remove(item);
            }
            if (gone.Count > 0)
            {
                SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
            }
        }

        private void OnDataSourceChanged(Syncfusion.DataSource.DataSource oldSource, Syncfusion.DataSource.DataSource newSource)
        {
            if (oldSource != null)
            {
                oldSource.PropertyChanged -= OnDataSourcePropertyChanged;
            }
            if (newSource != null)
            {
                newSource.PropertyChanged += OnDataSourcePropertyChanged;
                if (newSource.Source == ItemsSource)
                {
                    newSource.Refresh();
                }
                else
                {
                    newSource.Source = ItemsSource;
                }
            }
            RebuildViews();
        }

        private void OnDataSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Syncfusion.DataSource.DataSource.DisplayItems))
            {
                RebuildViews();
            }
        }

        private void OnSelectedItemsChanged(ObservableCollection<object> oldItems, ObservableCollection<object> newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += OnSelectedItemsCollectionChanged;
            }
            if (SelectedItemTemplate != null)
            {
                RebuildViews();
            }
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // SelectItem rebuilds once when it is done; other changes (the page model's) rebuild here.
            if (!selecting && SelectedItemTemplate != null)
            {
                RebuildViews();
            }
        }

        private void RebuildViews()
        {
            Children.Clear();
            var dataSource = DataSource;
            if (dataSource == null)
            {
                return;
            }
            var selected = SelectedItems;
            foreach (var entry in dataSource.DisplayItems)
            {
                View view;
                if (entry is GroupResult group)
                {
                    view = TemplateViews.Create(GroupHeaderTemplate, group, this);
                }
                else
                {
                    var template = SelectedItemTemplate != null && selected != null && selected.Contains(entry) ? SelectedItemTemplate : ItemTemplate;
                    view = TemplateViews.Create(template, entry, this);
                }
                if (view != null)
                {
                    Children.Add(view);
                }
            }
        }
    }
}
