/*
 * Carries one scheduled class: its date, optional start and end times, campus and room, class
 * type, course keys and name, and a time zone.
 */
using System;

namespace FenraLix.Model.DTO
{
    public class ClassDataDto
    {
        public DateTime ClassDate { get; set; }
        /// <summary>
        /// Start and end are nullable, so a class can have a date with no times set.
        /// </summary>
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
    }
}
