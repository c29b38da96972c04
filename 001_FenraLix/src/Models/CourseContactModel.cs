/*
 * Holds one course or class contact, with availability flags for email and locations and a
 * grouping label taken from Type.
 */
using System;
using System.Collections.Generic;

namespace FenraLix.Models
{
    public class CourseContactModel
    {
        public string EmployeeName { get; set; }
        public string Position { get; set; }
        public string Email { get; set; }
        public string ClassNumber { get; set; }
        public string Type { get; set; }
        public List<CourseContactLocationModel> Locations { get; set; }

        public bool EmailAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.Email);
            }
        }

        /// <summary>
        /// Only the first location's phone is checked. A list whose first entry has no phone counts
        /// as unavailable, even if later entries have one.
        /// </summary>
        public bool LocationsAvail
        {
            get
            {
                return this.Locations != null && this.Locations.Count > 0 &&
                       !string.IsNullOrEmpty(this.Locations[0].Phone);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on "CLASS".
        /// </summary>
        public bool IsClassContact
        {
            get
            {
                return this.Type.Equals("CLASS");
            }
        }

        /// <summary>
        /// Only "COURSE" maps to Course Contacts; every other Type, including "CLASS", falls into
        /// Class Contacts.
        /// </summary>
        public string TypeGroupStr
        {
            get
            {
                if (this.Type.Equals("COURSE"))
                {
                    return "Course Contacts";
                }
                return "Class Contacts";
            }
        }
    }
}
