/*
 * Short service status: an integer status and a status URL.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class ServiceStatusSummaryDataModel
    {
        [JsonProperty(PropertyName = "Status")]
        public int Status { get; set; }

        [JsonProperty(PropertyName = "ServiceStatusUrl")]
        public string ServiceStatusUrl { get; set; }
    }
}
