// Stand-in for Syncfusion's SfCalendar (assembly Syncfusion.SfCalendar.XForms, not served here): the members
// FenraLix uses. See README.md.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Syncfusion.StandIn;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    /// <summary>
    /// A month calendar. It shows one month: that of MoveToDate once set, else today's. When it is first
    /// shown (it has a parent and a BindingContext) and whenever the shown month changes (MoveToDate in
    /// another month, Forward), it runs MonthChangedCommand with a MonthChangedEventArgs. Its Content lists,
    /// with ShowInlineEvents, the DataSource events on SelectedDate (two-way): one view each from
    /// MonthViewSettings.InlineItemTemplate (BindingContext the event; a DataTemplateSelector gets this
    /// calendar as container), or a Label with the Subject and time when no template is picked.
    /// </summary>
    public class SfCalendar : ContentView
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(CalendarEventCollection), typeof(SfCalendar), null,
            propertyChanged: (b, o, n) => ((SfCalendar)b).OnDataSourceChanged((CalendarEventCollection)o, (CalendarEventCollection)n));

        /// <summary>
        /// ViewMode, ShowLeadingAndTrailingDays, EnableDatesInPast and InlineViewMode are only
        /// stored in this stub and change nothing shown, unlike Syncfusion's SfCalendar, which
        /// applies them to what it draws.
        /// </summary>
        public static readonly BindableProperty ViewModeProperty = BindableProperty.Create(nameof(ViewMode), typeof(ViewMode), typeof(SfCalendar), ViewMode.MonthView);

        public static readonly BindableProperty ShowLeadingAndTrailingDaysProperty = BindableProperty.Create(nameof(ShowLeadingAndTrailingDays), typeof(bool), typeof(SfCalendar), true);

        public static readonly BindableProperty EnableDatesInPastProperty = BindableProperty.Create(nameof(EnableDatesInPast), typeof(bool), typeof(SfCalendar), true);

        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(nameof(MinDate), typeof(DateTime), typeof(SfCalendar), DateTime.MinValue);

        public static readonly BindableProperty ShowInlineEventsProperty = BindableProperty.Create(nameof(ShowInlineEvents), typeof(bool), typeof(SfCalendar), false,
            propertyChanged: (b, o, n) => ((SfCalendar)b).RebuildInlineEvents());

        public static readonly BindableProperty InlineViewModeProperty = BindableProperty.Create(nameof(InlineViewMode), typeof(InlineViewMode), typeof(SfCalendar), InlineViewMode.Inline);

        public static readonly BindableProperty MoveToDateProperty = BindableProperty.Create(nameof(MoveToDate), typeof(DateTime), typeof(SfCalendar), default(DateTime),
            propertyChanged: (b, o, n) => ((SfCalendar)b).ShowMonth((DateTime)n));

        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfCalendar), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfCalendar)b).RebuildInlineEvents());

        public static readonly BindableProperty MonthChangedCommandProperty = BindableProperty.Create(nameof(MonthChangedCommand), typeof(ICommand), typeof(SfCalendar), null);

        public static readonly BindableProperty MonthViewSettingsProperty = BindableProperty.Create(nameof(MonthViewSettings), typeof(MonthViewSettings), typeof(SfCalendar), null,
            propertyChanged: (b, o, n) => ((SfCalendar)b).OnMonthViewSettingsChanged((MonthViewSettings)o, (MonthViewSettings)n));

        private readonly StackLayout inlineEvents = new StackLayout { Spacing = 0 };
        private DateTime shownMonth;
        private bool shown;

        public SfCalendar()
        {
            shownMonth = FirstOfMonth(DateTime.Today);
            MonthViewSettings = new MonthViewSettings();
            // Content is only the inline event list: this stub draws no month grid or dates to
            // tap, unlike Syncfusion's SfCalendar, so SelectedDate changes only through its
            // binding or code.
            Content = inlineEvents;
        }

        public CalendarEventCollection DataSource
        {
            get => (CalendarEventCollection)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public ViewMode ViewMode
        {
            get => (ViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public bool ShowLeadingAndTrailingDays
        {
            get => (bool)GetValue(ShowLeadingAndTrailingDaysProperty);
            set => SetValue(ShowLeadingAndTrailingDaysProperty, value);
        }

        public bool EnableDatesInPast
        {
            get => (bool)GetValue(EnableDatesInPastProperty);
            set => SetValue(EnableDatesInPastProperty, value);
        }

        /// <summary>No month before MinDate's is shown.</summary>
        public DateTime MinDate
        {
            get => (DateTime)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public bool ShowInlineEvents
        {
            get => (bool)GetValue(ShowInlineEventsProperty);
            set => SetValue(ShowInlineEventsProperty, value);
        }

        public InlineViewMode InlineViewMode
        {
            get => (InlineViewMode)GetValue(InlineViewModeProperty);
            set => SetValue(InlineViewModeProperty, value);
        }

        /// <summary>Shows the month of this date.</summary>
        public DateTime MoveToDate
        {
            get => (DateTime)GetValue(MoveToDateProperty);
            set => SetValue(MoveToDateProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public ICommand MonthChangedCommand
        {
            get => (ICommand)GetValue(MonthChangedCommandProperty);
            set => SetValue(MonthChangedCommandProperty, value);
        }

        public MonthViewSettings MonthViewSettings
        {
            get => (MonthViewSettings)GetValue(MonthViewSettingsProperty);
            set => SetValue(MonthViewSettingsProperty, value);
        }

        /// <summary>Stands in for the user swiping to the next month.</summary>
        public void Forward()
        {
            ShowMonth(shownMonth.AddMonths(1));
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            ShowFirstTime();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ShowFirstTime();
        }

        private static DateTime FirstOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        private void ShowFirstTime()
        {
            if (shown || Parent == null || BindingContext == null)
            {
                return;
            }
            shown = true;
            RaiseMonthChanged();
        }

        private void ShowMonth(DateTime date)
        {
            var month = FirstOfMonth(date);
            if (month < FirstOfMonth(MinDate))
            {
                month = FirstOfMonth(MinDate);
            }
            if (month == shownMonth)
            {
                return;
            }
            shownMonth = month;
            if (shown)
            {
                RaiseMonthChanged();
            }
        }

        private void RaiseMonthChanged()
        {
            var args = new MonthChangedEventArgs { CurrentValue = shownMonth };
            var command = MonthChangedCommand;
            if (command != null && command.CanExecute(args))
            {
                command.Execute(args);
            }
        }

        private void OnDataSourceChanged(CalendarEventCollection oldEvents, CalendarEventCollection newEvents)
        {
            if (oldEvents != null)
            {
                oldEvents.CollectionChanged -= OnEventsCollectionChanged;
            }
            if (newEvents != null)
            {
                newEvents.CollectionChanged += OnEventsCollectionChanged;
            }
            RebuildInlineEvents();
        }

        private void OnEventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildInlineEvents();
        }

        private void OnMonthViewSettingsChanged(MonthViewSettings oldSettings, MonthViewSettings newSettings)
        {
            if (oldSettings != null)
            {
                oldSettings.PropertyChanged -= OnMonthViewSettingsPropertyChanged;
            }
            if (newSettings != null)
            {
                newSettings.PropertyChanged += OnMonthViewSettingsPropertyChanged;
            }
            RebuildInlineEvents();
        }

        private void OnMonthViewSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RebuildInlineEvents();
        }

        private void RebuildInlineEvents()
        {
            inlineEvents.Children.Clear();
            var events = DataSource;
            var selected = SelectedDate;
            if (!ShowInlineEvents || events == null || selected == null)
            {
                return;
            }
            var day = selected.Value.Date;
            var onDay = events
                .Where(e => e.StartTime.Date <= day && (e.EndTime < e.StartTime ? e.StartTime : e.EndTime).Date >= day)
                .OrderBy(e => e.StartTime)
                .ToList();
            foreach (var calendarEvent in onDay)
            {
                // With no template picked, this stub shows a plain Label of the subject and times,
                // where Syncfusion's SfCalendar draws its own inline item view.
                var view = TemplateViews.Create(MonthViewSettings?.InlineItemTemplate, calendarEvent, this)
                    ?? new Label { Text = calendarEvent.Subject + (calendarEvent.IsAllDay ? ", all day" : $", {calendarEvent.StartTime:h:mm tt} - {calendarEvent.EndTime:h:mm tt}"), BindingContext = calendarEvent };
                inlineEvents.Children.Add(view);
            }
        }
    }
}
