/*
 * One class recording as read from JSON: class number, campus code, session name, start time,
 * class type, staff, a type, a view link and a time zone.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RecordingDataModel
    {
        [JsonProperty(PropertyName = "classnumber")]
        public string ClassNumber { get; set; }

        [JsonProperty(PropertyName = "campuscode")]
        public string CampusCode { get; set; }

        [JsonProperty(PropertyName = "sessionname")]
        public string SessionName { get; set; }

        [JsonProperty(PropertyName = "starttime")]
        public DateTime StartTime { get; set; }

        [JsonProperty(PropertyName = "classtype")]
        public string ClassType { get; set; }

        [JsonProperty(PropertyName = "staff")]
        public string Staff { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// The JSON key differs from the property name, so only this attribute ties them; the
        /// property can be renamed but the key must stay.
        /// </summary>
        [JsonProperty(PropertyName = "panoptoSessionViewUrl")]
        public string PanoptoViewUrl { get; set; }

        [JsonProperty(PropertyName ="timezone")]
        public TimeZoneInfo TimeZone { get; set; }
    }
}
