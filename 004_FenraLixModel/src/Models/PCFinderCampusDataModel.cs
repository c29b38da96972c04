/*
 * One campus in the PC finder data: a code and a title.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PCFinderCampusDataModel
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
    }
}
