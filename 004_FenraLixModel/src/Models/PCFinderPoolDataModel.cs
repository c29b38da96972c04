/*
 * One PC pool as read from JSON: name, label, campus, counts, status, access and coordinates.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PCFinderPoolDataModel
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "campus")]
        public string Campus { get; set; }

        /// <summary>
        /// Free, Total, InUse, Lat and Long are strings, not numbers, so callers must parse them
        /// before any arithmetic, comparison or map placement.
        /// </summary>
        [JsonProperty(PropertyName = "free")]
        public string Free { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "access")]
        public string Access { get; set; }

        [JsonProperty(PropertyName = "total")]
        public string Total { get; set; }

        [JsonProperty(PropertyName = "inuse")]
        public string InUse { get; set; }

        [JsonProperty(PropertyName = "lat")]
        public string Lat { get; set; }

        [JsonProperty(PropertyName = "long")]
        public string Long { get; set; }
    }
}
