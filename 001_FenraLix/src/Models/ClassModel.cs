/*
 * Holds one timetabled class and derives the strings a timetable row shows. RoomStr cleans the raw
 * Room value, and BuildingStr, ClassLocationStr and the emptiness check in ClassLocationStr all
 * rebuild from RoomStr on each read. Campus, date and time strings are formatted with the
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using Xamarin.Forms;

namespace FenraLix.Models
{
    public class ClassModel
    {
        public DateTime ClassDate { get; set; }
        public DateTime? ClassStartTime { get; set; }
        public DateTime? ClassEndTime { get; set; }
        public string Campus { get; set; }
        public string Room { get; set; }
        public string ClassType { get; set; }
        public string CourseId { get; set; }
        public string SubjectArea { get; set; }
        public string CatalogNumber { get; set; }
        public string TermCode { get; set; }
        public string CourseName { get; set; }
        public TimeZoneInfo TimeZone { get; set; }

        /// <summary>
        /// The label is judged at ClassDate rather than at ClassStartTime; with no zone set it
        /// returns an empty string.
        /// </summary>
        public string TimeZoneStr
        {
            get
            {
                if (TimeZone != null)
                {
                    if (!TimeZone.IsDaylightSavingTime(this.ClassDate))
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

        /// <summary>
        /// Needs both start and end times; if either is missing the result is empty, never a half
        /// range.
        /// </summary>
        public string ConcatTime
        {
            get
            {
                if (this.ClassStartTime.HasValue)
                {
                    if (this.ClassEndTime.HasValue)
                    {
                        return $"{ClassStartTime.Value.ToString("hh.mm tt", CultureInfo.InvariantCulture)} - {ClassEndTime.Value.ToString("hh.mm tt", CultureInfo.InvariantCulture)}";
                    }
                }
                return "";
            }
        }

        public string NextClass { get; set; }

        public string ClassDateDayStr
        {
            get
            {
                return this.ClassDate.ToString("dd", CultureInfo.InvariantCulture);
            }
        }

        public string ClassDateMonthStr
        {
            get
            {
                return this.ClassDate.ToString("MMM", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The invariant culture yields English abbreviations such as Mon.
        /// </summary>
        public string ClassDateDayNameStr
        {
            get
            {
                return new CultureInfo("").DateTimeFormat.GetAbbreviatedDayName(this.ClassDate.DayOfWeek);
            }
        }

        /// <summary>
        /// Keeps only the text after the first hyphen, so "AB-West" becomes "West". A value with no
        /// hyphen, or a blank or null one, is returned unchanged.
        /// </summary>
        public string CampusStr
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.Campus) && this.Campus.Contains("-"))
                {
                    int g = this.Campus.IndexOf('-');

                    return this.Campus.Substring(g + 1);
                }

                return this.Campus;
            }
        }

        /// <summary>
        /// Splits Room on commas and keeps the part of each entry after its first slash. For
        /// example "B/GP1-20,C/H2-05" becomes "GP1-20, H2-05".
        /// </summary>
        public string RoomStr
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Room))
                {
                    List<string> rList = new List<string>();
                    try
                    {
                        string[] roomIds = this.Room.Split(',');
                        if (roomIds != null)
                        {
                            foreach (string roomId in roomIds)
                            {
                                // An entry with no slash gives an IndexOf of -1, so Substring(0)
                                // keeps the whole entry.
                                rList.Add(roomId.Substring(roomId.IndexOf('/') + 1));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return String.Join(", ", rList);
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the text before the first "digit?-digit?" match in RoomStr. "GP1-20" matches
        /// "1-2" at index 1, giving "GP". With no hyphen the match index is 0, so the result is
        /// empty.
        /// </summary>
        public string BuildingStr
        {
            get
            {
                Regex rgx = new Regex("\\d?-\\d?");
                var match = rgx.Match(this.RoomStr);
                return this.RoomStr.Substring(0, match.Index);
            }
        }

        /// <summary>
        /// Cuts CourseName to 24 characters on iOS, 28 on Android and 30 elsewhere, then appends
        /// "...". A 40-character name on iOS therefore shows its first 24 characters plus "...".
        /// Names at or under the limit are unchanged.
        /// </summary>
        public string SubStrCourseName
        {
            get
            {
                int length = 30;

                switch (Device.RuntimePlatform)
                {
                    case "Android":
                        length = 28;
                        break;
                    case "iOS":
                        length = 24;
                        break;
                    default:
                        break;
                }

                if (this.CourseName.Length > length)
                {
                    return string.Format("{0}...", this.CourseName.Substring(0, length));
                }
                else
                {
                    return this.CourseName;
                }
            }
        }

        /// <summary>
        /// The room is left out when RoomStr is empty, giving "Campus (Type)" instead of "Room
        /// Campus (Type)".
        /// </summary>
        public string ClassLocationStr
        {
            get
            {
                if (!string.IsNullOrEmpty(RoomStr))
                {
                    return $"{this.RoomStr} {this.CampusStr} ({this.ClassType})";
                }
                return $"{this.CampusStr} ({this.ClassType})";
            }
        }
    }
}
