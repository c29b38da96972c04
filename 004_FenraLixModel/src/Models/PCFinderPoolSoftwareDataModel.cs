/*
 * One software entry in a pool's details, holding only its name.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PCFinderPoolSoftwareDataModel
    {
        [JsonProperty(PropertyName = "softwarename")]
        public string SoftwareName { get; set; }
    }
}
