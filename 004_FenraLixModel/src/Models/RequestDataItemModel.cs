/*
 * Holds one library request for Newtonsoft.Json, which maps the keys title, location and available
 * to the properties; an absent key leaves null or false.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One library request.
    /// </summary>
    public class RequestDataItemModel
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }

        [JsonProperty(PropertyName = "available")]
        public bool Available { get; set; }
    }
}
