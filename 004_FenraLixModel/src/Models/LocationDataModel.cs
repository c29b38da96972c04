/*
 * A campus location with its identifiers, a description, a point given as double latitude and
 * longitude, and its map links.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A campus location with its map links.
    /// </summary>
    public class LocationDataModel
    {
        [JsonProperty(PropertyName = "id")]
        public int ID { get; set; }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "campusCode")]
        public string CampusCode { get; set; }

        /// <summary>
        /// The coordinates are bound by name, so their order in the JSON does not matter, and each
        /// is 0 when absent.
        /// </summary>
        [JsonProperty(PropertyName = "longitude")]
        public double Longitude { get; set; }

        [JsonProperty(PropertyName = "latitude")]
        public double Latitude { get; set; }

        /// <summary>
        /// The LocationUrlDataModel items are told apart by UrlTypeCode, and the list is null when
        /// the field is missing.
        /// </summary>
        [JsonProperty(PropertyName = "locationUrls")]
        public List<LocationUrlDataModel> LocationUrls { get; set; }
    }
}
