/*
 * A staff contact of a course or class; a person reachable at several rooms or phones has one
 * Locations entry for each.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A staff contact of a course or class.
    /// </summary>
    public class CourseContactDataModel
    {
        [JsonProperty(PropertyName = "employeeName")]
        public string EmployeeName { get; set; }

        [JsonProperty(PropertyName = "position")]
        public string Position { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "classNumber")]
        public string ClassNumber { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Locations is null when the JSON omits the field.
        /// </summary>
        [JsonProperty(PropertyName = "locations")]
        public List<CourseContactLocationDataModel> Locations { get; set; }
    }
}
