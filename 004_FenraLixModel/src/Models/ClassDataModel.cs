/*
 * One class meeting read from the back end's JSON; each property is bound by the camelCase name in
 * its attribute.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One class meeting as sent by the back end.
    /// </summary>
    public class ClassDataModel
    {
        /// <summary>
        /// ClassDate is required while the start and end times are nullable, so a class with no set
        /// time keeps its date and has null times.
        /// </summary>
        [JsonProperty(PropertyName = "classDate")]
        public DateTime ClassDate { get; set; }

        [JsonProperty(PropertyName = "classStartTime")]
        public DateTime? ClassStartTime { get; set; }

        [JsonProperty(PropertyName = "classEndTime")]
        public DateTime? ClassEndTime { get; set; }

        [JsonProperty(PropertyName = "campus")]
        public string Campus { get; set; }

        [JsonProperty(PropertyName = "room")]
        public string Room { get; set; }

        /// <summary>
        /// ClassType is free text and is stored as sent.
        /// </summary>
        [JsonProperty(PropertyName = "classType")]
        public string ClassType { get; set; }

        /// <summary>
        /// CourseId with TermCode, and SubjectArea with CatalogNumber, are the same course keys
        /// that CourseDataModel and NeedToSeriesModel carry.
        /// </summary>
        [JsonProperty(PropertyName = "courseId")]
        public string CourseId { get; set; }

        [JsonProperty(PropertyName = "subjectArea")]
        public string SubjectArea { get; set; }

        [JsonProperty(PropertyName = "catalogNumber")]
        public string CatalogNumber { get; set; }

        [JsonProperty(PropertyName = "termCode")]
        public string TermCode { get; set; }

        [JsonProperty(PropertyName = "courseName")]
        public string CourseName { get; set; }
    }
}
