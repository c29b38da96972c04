/*
 * Groups timetable classes by day, with each day record pairing a date with its list of ClassModel
 * entries.
 */
using System;
using System.Collections.Generic;

namespace FenraLix.Models
{
    public class TimetableModel
    {
        public List<TimetableDayModel> TimetableDays { get; set; }
    }

    public class TimetableDayModel
    {
        public DateTime DayDate { get; set; }
        public List<ClassModel> Classes { get; set; }
    }
}
