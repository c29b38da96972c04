/*
 * JSON form of an app version: a hash plus the fields of VersionDto, with the allowed flag kept as
 * a string rather than a bool.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class VersionModel
    {
        [JsonProperty(PropertyName ="hash")]
        public string Hash { get; set; }

        [JsonProperty(PropertyName ="versionnumber")]
        public string VersionNumber { get; set; }

        [JsonProperty(PropertyName ="allowed")]
        public string AllowedFlag { get; set; }

        [JsonProperty(PropertyName ="devicetype")]
        public string DeviceType { get; set; }
    }
}
