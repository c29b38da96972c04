/*
 * Holds one enrolled course with its links and grade, and derives the labels and availability
 * flags a course screen binds to. Each Avail flag is true only when its URL is non-empty.
 * RecordingsAvail also depends on IsMoodleLO, which reads MoodleEnvironment.
 */
using System;
using FenraLix.Enums;
using FenraLix.Extensions;
using Xamarin.Forms;

namespace FenraLix.Models
{
    public class CourseModel
    {
        public string CourseId { get; set; }
        public string TermCode { get; set; }
        public string OfferTypeCode { get; set; }
        public string CourseName { get; set; }
        public string StudyPeriod { get; set; }
        public string CourseYear { get; set; }
        public string SubjectArea { get; set; }
        public string CatalogNumber { get; set; }
        public DateTime CareerTermStartDate { get; set; }
        public string MoodleCourseUrl { get; set; }
        public string CourseGrade { get; set; }
        public string ProgramCode { get; set; }
        public string ProgramName { get; set; }
        public string CourseOutlineUrl { get; set; }
        public string EReadingsUrl { get; set; }
        public string MCEUrl { get; set; }
        public string MoodleEnvironment { get; set; }
        public string BFS { get; set; }

        /// <summary>
        /// Joins study period and year with a comma; missing parts leave their slots empty.
        /// </summary>
        public string SPYearStr
        {
            get
            {
                return $"{StudyPeriod}, {CourseYear}";
            }
        }

        public string ProgramStr
        {
            get
            {
                return $"{this.ProgramCode} - {this.ProgramName}";
            }
        }

        /// <summary>
        /// With a non-blank grade, a BFS of "1" shows N/A in place of the grade; otherwise the
        /// grade is shown. A blank grade gives "No grade available" whatever BFS holds.
        /// </summary>
        public string GradeStr
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.CourseGrade))
                {
                    if (BFS == "1")
                    {
                        return "Grade: N/A";
                    }
                    else
                    {
                        return $"Grade: {this.CourseGrade}";
                    }
                }

                return "No grade available";
            }
        }

        public bool MoodleCourseUrlAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.MoodleCourseUrl);
            }
        }

        /// <summary>
        /// Needs both a course URL and IsMoodleLO, so an environment other than "lo" hides
        /// recordings even when a URL exists.
        /// </summary>
        public bool RecordingsAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.MoodleCourseUrl) && this.IsMoodleLO;
            }
        }

        public bool CourseOutlineUrlAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.CourseOutlineUrl);
            }
        }

        public bool EReadingsUrlAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.EReadingsUrl);
            }
        }

        public bool MCEUrlAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.MCEUrl);
            }
        }

        /// <summary>
        /// An empty or null environment counts as "lo"; the comparison is exact and case-sensitive.
        /// </summary>
        public bool IsMoodleLO
        {
            get
            {
                return string.IsNullOrEmpty(this.MoodleEnvironment) || this.MoodleEnvironment.Equals("lo");
            }
        }

        /// <summary>
        /// Carries the action picked from a course popup so the handler can read it back from the
        /// model.
        /// </summary>
        public CourseActions SelectedPopupAction { get; set; }
    }
}
