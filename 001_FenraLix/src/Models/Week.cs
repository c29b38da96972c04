/*
 * Holds week records for a course offering, each with two lists of items that carry a per-item
 * student record. WeekStudent raises PropertyChanged for data binding only when a property value
 * actually changes, so assigning an equal value raises nothing. It passes members of
 * PropertyChangeArgs, aliased as CoursePropertyName, as the event arguments. Duration parses the
 * string start and end dates into a short range for display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using CoursePropertyName = PropertyChangeArgs;

namespace FenraLix.Models
{
    public class WeeksModel
    {
        public string Name { get; set; }
        public long Id { get; set; }
        public string CourseId { get; set; }
        public string TermCode { get; set; }
        public string OfferTypeCode { get; set; }
        public int Index { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public string Duration { get 
            {
                // Both strings must match exactly: a one- or two-digit day, two-digit month,
                // four-digit year and 12-hour time with AM or PM. If either fails to parse,
                // including when it is null, the result is an empty string and no exception is
                // thrown.
                if(DateTime.TryParseExact(StartDate, "d/MM/yyyy h:mm:ss tt", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out DateTime dateFrom) &&
                DateTime.TryParseExact(EndDate, "d/MM/yyyy h:mm:ss tt", CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out DateTime dateTo))
                {
                    // Only the day and abbreviated month appear, so a range that crosses a year
                    // boundary shows no year.
                    return $"{dateFrom.ToString("dd MMM", CultureInfo.InvariantCulture)} - {dateTo.ToString("dd MMM", CultureInfo.InvariantCulture)}";
                }
                return "";
            } 
        }

        public List<WeekNeedToModel> WeekNTKList { get; set; }
        public List<WeekNeedToModel> WeekNTDList { get; set; }
    }

    public class WeekNeedToModel
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public long WeekId { get; set; }
        public WeekStudent Student { get; set; }
        public bool ActiveFlag { get; set; }
        public int Index { get; set; }
        public string Description { get; set; }
    }

    public class WeekStudent : INotifyPropertyChanged
    {
        /// <summary>
        /// The backing field starts false, so a new instance reports incomplete until it is set.
        /// </summary>
        private bool _isComplete = false;

        private string studentId;
        public string StudentId
        {
            get { return studentId; }
            set
            {
                // Ordinal comparison means values that differ only in case count as a change and
                // raise the event.
                if (string.Equals(studentId, value, StringComparison.Ordinal))
                {
                    return;
                }

                studentId = value;
                // Passes the StudentId member of PropertyChangeArgs, which must be usable as
                // PropertyChangedEventArgs, instead of a name string.
                OnPropertyChanged(CoursePropertyName.StudentId);
            }
        }

        private long needToKnowItemId;
        public long NeedToKnowItemId
        {
            get { return needToKnowItemId; }
            set
            {
                // The equality guard stops repeated assignments of the same id from raising
                // events.
                if (this.needToKnowItemId == value)
                {
                    return;
                }

                needToKnowItemId = value;
                OnPropertyChanged(CoursePropertyName.NeedToKnowItemId);
            }
        }

        private long needToDoItemId;
        public long NeedToDoItemId
        {
            get { return needToDoItemId; }
            set
            {
                if (this.needToDoItemId == value)
                {
                    return;
                }

                needToDoItemId = value;
                OnPropertyChanged(CoursePropertyName.NeedToDoItemId);
            }
        }

        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                if (_isComplete == value)
                {
                    return;
                }

                _isComplete = value;
                OnPropertyChanged(CoursePropertyName.IsComplete);
                // A second notification follows under the name "IsCompleteEvent", which matches no
                // property, so listeners can filter on that name to see completion toggles. Both
                // notifications fire on a change to true and on a change to false.
                RaisePropertyChangedEvent("IsCompleteEvent");
            }
        }

        private string completedDate;
        public string CompletedDate
        {
            get { return completedDate; }
            set
            {
                // CompletedDate stays as text, and no date parsing or validation happens in this
                // setter.
                if (string.Equals(completedDate, value, StringComparison.Ordinal))
                {
                    return;
                }

                completedDate = value;
                OnPropertyChanged(CoursePropertyName.CompletedDate);
            }
        }
       
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise a notification under any name string. A new
        /// PropertyChangedEventArgs is built on each call.
        /// </summary>
        public void RaisePropertyChangedEvent(string property)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Used by every property setter above. It takes ready-made args, so no new instance is
        /// allocated per change.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, eventArgs);
            }
        }
        #endregion
    }
}
