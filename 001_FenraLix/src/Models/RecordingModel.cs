/*
 * Describes a recorded class session and works out three display strings from it: a time zone
 * abbreviation, a group heading and a formatted start time. IsExpand is a plain settable flag.
 */
using System;
using System.Globalization;
using FenraLix.Enums;
using FenraLix.Extensions;
using Xamarin.Forms;

namespace FenraLix.Models
{
    public class RecordingModel
    {
        public string ClassNumber { get; set; }
        public string CampusCode { get; set; }
        public string SessionName { get; set; }
        public DateTime StartTime { get; set; }
        public string ClassType { get; set; }
        public string Staff { get; set; }
        public string Type { get; set; }
        public string PanoptoViewUrl { get; set; }

        public TimeZoneInfo TimeZone { get; set; }

        public string TimeZoneStr 
        { 
            get {
                    // Picks one of two fixed abbreviations by whether StartTime falls in daylight
                    // saving for the assigned zone. With no zone set, the result is an empty
                    // string.
                    if(TimeZone != null)
                    {
                        if (!TimeZone.IsDaylightSavingTime(StartTime))
                        {
                            return "ACST";
                        }
                        return "ACDT";
                    }
                    return "";
                } 
        }

        public string GroupName 
        { 
            get 
            {
                // Case-sensitive match: only a Type of exactly "LECTURE" gets the class heading,
                // and every other Type is grouped under "Media". Type must be non-null.
                if(Type.Equals("LECTURE"))
                {
                    return $"Class: {ClassNumber} - {CampusCode} ({ClassType})"; 
                }
                return "Media";
            } 
        }

        public string StartTimeStr 
        { 
            get 
            { 
                // Uses a 12-hour clock with AM/PM and a dot between hours and minutes. For
                // example, 14:05 gives "02.05 PM" after the day and month.
                return StartTime.ToString("dd MMM - hh.mm tt", CultureInfo.InvariantCulture); 
            } 
        }

        public bool IsExpand { get; set; }
    }
}
