/*
 * One calendar entry from the back end's JSON; the start and end times are not nullable, so an
 * absent time becomes DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One calendar entry; Type is CLASS, ASSESSMENT or EXAM.
    /// </summary>
    public class CalendarDataModel
    {
        [JsonProperty(PropertyName = "startTime")]
        public DateTime StartTime { get; set; }

        [JsonProperty(PropertyName = "endTime")]
        public DateTime EndTime { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "allDay")]
        public bool AllDay { get; set; }

        /// <summary>
        /// Type is free text, so a value other than CLASS, ASSESSMENT or EXAM still deserialises.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
}
