/*
 * Holds one calendar entry and labels its time zone by whether daylight saving applies at its
 * start.
 */
using System;

namespace FenraLix.Models
{
    public class CalendarModel
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool AllDay { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public TimeZoneInfo TimeZone { get; set; }

        /// <summary>
        /// Tests StartTime only, so an entry that crosses a daylight-saving change keeps its
        /// starting label. With no zone set it returns an empty string.
        /// </summary>
        public string TimeZoneStr
        {
            get
            {
                if (TimeZone != null)
                {
                    if (!TimeZone.IsDaylightSavingTime(this.StartTime))
                    {
                        return "ACST";
                    }
                    else
                    {
                        return "ACDT";
                    }
                }

                return "";
            }
        }
    }
}
