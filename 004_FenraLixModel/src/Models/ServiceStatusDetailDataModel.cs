/*
 * Detailed service status: overall text and integer level, a per-system list, and a public page
 * link; JSON keys match the property names exactly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class ServiceStatusDetailDataModel
    {
        [JsonProperty(PropertyName = "StatusText")]
        public string StatusText { get; set; }

        [JsonProperty(PropertyName = "StatusLevel")]
        public int StatusLevel { get; set; }

        [JsonProperty(PropertyName = "Systems")]
        public List<ServiceStatusSystemDataModel> Systems { get; set; }

        [JsonProperty(PropertyName = "ServiceStatusPublicPage")]
        public string ServiceStatusPublicPage { get; set; }
    }
}
