// Stand-in for Syncfusion's SfCalendar (assembly Syncfusion.SfCalendar.XForms, not served here): the event
// types, settings and enums FenraLix uses. See README.md.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum ViewMode
    {
        MonthView
    }

    public enum InlineViewMode
    {
        Inline,
        Agenda
    }

    /// <summary>An appointment shown on the calendar.</summary>
    public class CalendarInlineEvent
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Subject { get; set; }

        public bool IsAllDay { get; set; }

        public Color Color { get; set; }
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent>
    {
    }

    public class MonthChangedEventArgs : EventArgs
    {
        /// <summary>The first day of the month now shown.</summary>
        public DateTime CurrentValue { get; set; }
    }

    public class MonthViewSettings : BindableObject
    {
        public static readonly BindableProperty InlineItemTemplateProperty = BindableProperty.Create(nameof(InlineItemTemplate), typeof(DataTemplate), typeof(MonthViewSettings), null);

        /// <summary>The template of an inline event's view; a DataTemplateSelector gets the SfCalendar as container.</summary>
        public DataTemplate InlineItemTemplate
        {
            get => (DataTemplate)GetValue(InlineItemTemplateProperty);
            set => SetValue(InlineItemTemplateProperty, value);
        }
    }

    /// <summary>The calendar's style resources (merged by CalendarPage, which overrides its keys); empty here.</summary>
    public class SfCalendarStyles : ResourceDictionary
    {
    }
}
