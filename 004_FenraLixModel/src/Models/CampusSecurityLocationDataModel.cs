/*
 * One campus security office, read from JSON by the camelCase names in the attributes.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A campus security office.
    /// </summary>
    public class CampusSecurityLocationDataModel
    {
        [JsonProperty(PropertyName = "campusCode")]
        public string CampusCode { get; set; }

        [JsonProperty(PropertyName = "campusTitle")]
        public string CampusTitle { get; set; }

        [JsonProperty(PropertyName = "locationLine1")]
        public string LocationLine1 { get; set; }

        [JsonProperty(PropertyName = "locationLine2")]
        public string LocationLine2 { get; set; }

        /// <summary>
        /// The coordinates come as one string, unlike the double Latitude and Longitude in
        /// LocationDataModel, so they must be parsed before any map use.
        /// </summary>
        [JsonProperty(PropertyName = "gpscoords")]
        public string GPSCoords { get; set; }
    }
}
