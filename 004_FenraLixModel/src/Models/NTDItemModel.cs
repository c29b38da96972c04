/*
 * One item read from JSON with Newtonsoft.Json, each property bound to the camelCase key in its
 * attribute; Student nests the per-student completion state, and ActiveFlag reads false when the
 * key is absent.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class NTDItemModel
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "category")]
        public string Category { get; set; }

        [JsonProperty(PropertyName = "needToKnowId")]
        public long NeedToKnowId { get; set; }

        [JsonProperty(PropertyName = "student")]
        public NeedToStudentItemModel Student { get; set; }

        [JsonProperty(PropertyName = "activeFlag")]
        public bool ActiveFlag { get; set; }
    }
}
