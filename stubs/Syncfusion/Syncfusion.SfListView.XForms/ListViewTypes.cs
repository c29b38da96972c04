// Stand-in for Syncfusion's SfListView (assembly Syncfusion.SfListView.XForms, not served here): the event
// arguments, enums and layout the callers name. See README.md.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    public enum AutoFitMode
    {
        None,
        DynamicHeight
    }

    /// <summary>What kind of row was tapped.</summary>
    public enum ItemType
    {
        Record,
        GroupHeader
    }

    public class ItemTappedEventArgs : EventArgs
    {
        /// <summary>The tapped record, or the GroupResult of a tapped group header.</summary>
        public object ItemData { get; set; }

        public ItemType ItemType { get; set; }
    }

    public class ItemSelectionChangingEventArgs : CancelEventArgs
    {
        public IList<object> AddedItems { get; set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
    }

    /// <summary>How the list arranges its rows (kept for the platform).</summary>
    public abstract class LayoutBase : BindableObject
    {
    }

    /// <summary>Rows in SpanCount columns.</summary>
    public class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty = BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 2);

        public int SpanCount
        {
            get => (int)GetValue(SpanCountProperty);
            set => SetValue(SpanCountProperty, value);
        }
    }
}

namespace Syncfusion.SfListView.XForms
{
    // SettingsPageModel.cs has `using Syncfusion.SfListView.XForms;` and uses nothing from it; this internal
    // type only makes the namespace exist.
    internal static class NamespaceMarker
    {
    }
}
