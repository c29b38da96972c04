using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// Status of one system: its name, status as text rather than a number, and an integer incident
    /// level.
    /// </summary>
    public class ServiceStatusSystemDataModel
    {
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "IncidentLevel")]
        public int IncidentLevel { get; set; }
    }
}
