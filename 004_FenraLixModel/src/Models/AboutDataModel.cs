/*
 * Newtonsoft.Json fills these string properties by the camelCase names in each attribute; a field
 * missing from the JSON leaves its property null.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// The About page's texts.
    /// </summary>
    public class AboutDataModel
    {
        [JsonProperty(PropertyName = "copyrightText")]
        public string CopyrightText { get; set; }

        /// <summary>
        /// The link is a string here, unlike the Uri in LocationUrlDataModel.
        /// </summary>
        [JsonProperty(PropertyName = "copyrightUrl")]
        public string CopyrightUrl { get; set; }

        [JsonProperty(PropertyName = "aboutText")]
        public string AboutText { get; set; }

        [JsonProperty(PropertyName = "usageText")]
        public string UsageText { get; set; }

        [JsonProperty(PropertyName = "usageUrl")]
        public string UsageUrl { get; set; }
    }
}
