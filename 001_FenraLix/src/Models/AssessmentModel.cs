/*
 * Carries one assessment's dates, status and grade, and derives the display strings used by lists
 * and date tiles. Every date string starts from StudentsDueDateTime or AssessmentOpenDateTime and
 * returns empty text when that value is unset. The combined strings are built by joining the
 * separate date and time getters. All formatting uses the invariant culture, so month names, day
 * names and AM/PM come out in English on any device.
 */
using System;
using System.Globalization;

namespace FenraLix.Models
{
    public class AssessmentModel
    {
        public DateTime? StudentsDueDateTime { get; set; }
        public DateTime? AssessmentOpenDateTime { get; set; }
        public bool IsExam { get; set; }
        public string AssessmentName { get; set; }
        public string CourseName { get; set; }
        public string MoodleCourseModuleId { get; set; }
        public string SubmissionStatus { get; set; }
        public string ExtensionUrl { get; set; }
        public string SubmitUrl { get; set; }
        public string Grade { get; set; }
        public int CourseYear { get; set; }
        public string TermCode { get; set; }
        public TimeZoneInfo TimeZone { get; set; }

        /// <summary>
        /// Returns ACDT when the zone reports daylight saving at the due time and ACST otherwise.
        /// Without a due time or a zone it returns an empty string.
        /// </summary>
        public string TimeZoneStr
        {
            get
            {
                if (this.StudentsDueDateTime.HasValue && TimeZone != null)
                {
                    if (!TimeZone.IsDaylightSavingTime(this.StudentsDueDateTime.Value))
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
        /// A null, empty or whitespace-only grade is shown as a single dash.
        /// </summary>
        public string GradeStr
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.Grade))
                {
                    return "-";
                }
                else
                {
                    return this.Grade;
                }
            }
        }

        public bool DueDateAvail
        {
            get
            {
                return this.StudentsDueDateTime.HasValue;
            }
        }

        /// <summary>
        /// Any non-blank status counts as a submission, whatever its wording.
        /// </summary>
        public bool HasSubmission
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.SubmissionStatus);
            }
        }
        public bool SubmissionOpen { get; set; }

        /// <summary>
        /// The text depends only on the SubmissionOpen flag; AssessmentOpenDateTime plays no part.
        /// </summary>
        public string SubmissionOpenStr
        {
            get
            {
                if (!SubmissionOpen)
                {
                    return "Not Yet Open For Submissions";
                }

                return "Open";
            }
        }

        public DateTime? GlobalExtensionDateTime { get; set; }
        public DateTime? IndividualExtensionDateTime { get; set; }
        /// <summary>
        /// An extension is recorded only by whether its date is set; neither extension date changes
        /// the due-date strings below.
        /// </summary>
        public bool HasGlobalExtension => this.GlobalExtensionDateTime.HasValue;

        public bool HasIndividualExtension => this.IndividualExtensionDateTime.HasValue;

        //HH is 24 hour format
        //hh is 12 hour format
        public string StudentsDueDateTimeStr
        {
            // With the invariant culture a due time of 14:05 renders as 02.05 PM.
            get
            {
                if (!this.StudentsDueDateTime.HasValue)
                {
                    return string.Empty;
                }
                return this.StudentsDueDateTime.Value.ToString("hh.mm tt", CultureInfo.InvariantCulture);
            }
        }

        public string AssessmentOpenTimeStr
        {
            get
            {
                if (!this.AssessmentOpenDateTime.HasValue)
                {
                    return string.Empty;
                }
                return this.AssessmentOpenDateTime.Value.ToString("hh.mm tt", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The format leaves a trailing space after the month, and that space carries into
        /// AssessmentOpenDateTimeStr.
        /// </summary>
        public string AssessmentOpenDateStr
        {
            get
            {
                if (!this.AssessmentOpenDateTime.HasValue)
                {
                    return string.Empty;
                }
                return this.AssessmentOpenDateTime.Value.ToString("dd MMM ", CultureInfo.InvariantCulture);
            }
        }

        public string AssessmentDueDateStr
        {
            get
            {
                if (!this.StudentsDueDateTime.HasValue)
                {
                    return string.Empty;
                }
                return this.StudentsDueDateTime.Value.ToString("dd MMM ", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Because the date part ends in a space, the result has two spaces before the dash, in the
        /// shape "dd MMM  - 02.05 PM". With no open time both halves are empty and only " - "
        /// remains.
        /// </summary>
        public string AssessmentOpenDateTimeStr
        {
            get
            {
                return AssessmentOpenDateStr + " - " + AssessmentOpenTimeStr;
            }
        }

        /// <summary>
        /// Joins the due date and time in the same way; with no due date it yields just " - ".
        /// </summary>
        public string AssessmentDueDateTimeStr
        {
            get
            {
                return AssessmentDueDateStr + " - " + StudentsDueDateTimeStr;
            }
        }

        public string AssessmentType { get; set; }

        /// <summary>
        /// Any type other than the exact lower-case "quiz" gets the Due label.
        /// </summary>
        public string DueCloseText
        {
            get
            {
                if (!AssessmentType.Equals("quiz"))
                {
                    return "Due:";
                }
                else
                {
                    return "Closes:";
                }
            }
        }

        /// <summary>
        /// Gives the due date and time in one format string, so it lacks the extra space that
        /// AssessmentDueDateTimeStr carries.
        /// </summary>
        public string StudentsDueDateAndTimeStr
        {
            get
            {
                if (this.StudentsDueDateTime.HasValue)
                {
                    return $"{this.StudentsDueDateTime.Value.ToString("dd MMM - hh.mm tt", CultureInfo.InvariantCulture)}";
                }
                return string.Empty;
            }
        }

        public string NextAssessment { get; set; }

        /// <summary>
        /// This getter and the next two split the due date into pieces for a calendar-style tile;
        /// each returns empty text when there is no due date.
        /// </summary>
        public string AssessmentDueDateDayStr
        {
            get
            {
                if (this.StudentsDueDateTime.HasValue)
                {
                    return this.StudentsDueDateTime.Value.ToString("dd", CultureInfo.InvariantCulture);
                }
                return string.Empty;
            }
        }

        public string AssessmentDueDateMonthStr
        {
            get
            {
                if (this.StudentsDueDateTime.HasValue)
                {
                    return this.StudentsDueDateTime.Value.ToString("MMM", CultureInfo.InvariantCulture);
                }
                return string.Empty;
            }
        }
        public string AssessmentDateDayNameStr
        {
            get
            {
                if (this.StudentsDueDateTime.HasValue)
                {
                    // An empty culture name gives the invariant culture, so day names are English
                    // abbreviations such as Mon.
                    return new CultureInfo("").DateTimeFormat.GetAbbreviatedDayName(this.StudentsDueDateTime.Value.DayOfWeek);
                }
                return string.Empty;
            }
        }
    }
}
