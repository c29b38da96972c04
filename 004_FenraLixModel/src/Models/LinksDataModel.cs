/*
 * A useful app or link read from JSON; Url is text and must be turned into a Uri before it is
 * opened.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A useful app or link.
    /// </summary>
    public class LinksDataModel
    {
        /// <summary>
        /// Key is stored as sent and is separate from Title.
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
    }
}
