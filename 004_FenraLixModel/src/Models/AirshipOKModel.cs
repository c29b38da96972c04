using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// The answer to a device registration.
    /// </summary>
    public class AirshipOKModel
    {
        [JsonProperty(PropertyName = "ok")]
        public bool Ok { get; set; }
    }
}
