/*
 * One hardware entry in a pool's details, holding only its name.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PCFinderPoolHardwareDataModel
    {
        [JsonProperty(PropertyName = "hardwarename")]
        public string HardwareName { get; set; }
    }
}
