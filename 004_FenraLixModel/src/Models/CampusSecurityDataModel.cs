/*
 * Content of the campus security page: a text and a link string for each of two services, plus the
 * list of security offices.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// Campus security details.
    /// </summary>
    public class CampusSecurityDataModel
    {
        [JsonProperty(PropertyName = "safeZoneText")]
        public string SafeZoneText { get; set; }

        [JsonProperty(PropertyName = "safeZoneUrl")]
        public string SafeZoneUrl { get; set; }

        [JsonProperty(PropertyName = "uniSafeEscortText")]
        public string UniSafeEscortText { get; set; }

        [JsonProperty(PropertyName = "uniSafeEscortUrl")]
        public string UniSafeEscortUrl { get; set; }

        /// <summary>
        /// Locations is null, not empty, when the JSON omits the field, so check it before
        /// iterating.
        /// </summary>
        [JsonProperty(PropertyName = "locations")]
        public List<CampusSecurityLocationDataModel> Locations { get; set; }
    }
}
