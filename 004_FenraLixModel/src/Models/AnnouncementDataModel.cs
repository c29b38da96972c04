/*
 * Newtonsoft.Json reads each announcement from the back end's JSON by the camelCase names in the
 * attributes.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One announcement.
    /// </summary>
    public class AnnouncementDataModel
    {
        [JsonProperty(PropertyName = "announceId")]
        public string AnnounceId { get; set; }

        [JsonProperty(PropertyName = "heading")]
        public string Heading { get; set; }

        [JsonProperty(PropertyName = "subheading")]
        public string Subheading { get; set; }

        /// <summary>
        /// The date is not nullable, so an absent field leaves it at DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "announcementStartDate")]
        public DateTime AnnouncementStartDate { get; set; }

        /// <summary>
        /// IsPriority and Priority are separate JSON fields, a bool and a string, and nothing here
        /// keeps them in step.
        /// </summary>
        [JsonProperty(PropertyName = "isPriority")]
        public bool IsPriority { get; set; }

        [JsonProperty(PropertyName = "priority")]
        public string Priority { get; set; }

        /// <summary>
        /// The body is HTML markup, stored as sent.
        /// </summary>
        [JsonProperty(PropertyName = "htmlBody")]
        public string HtmlBody { get; set; }
    }
}
