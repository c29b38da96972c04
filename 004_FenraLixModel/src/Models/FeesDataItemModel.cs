using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One library fee; amount and date arrive as text.
    /// </summary>
    public class FeesDataItemModel
    {
        [JsonProperty(PropertyName = "amount")]
        public string Amount { get; set; }

        [JsonProperty(PropertyName = "balance")]
        public double Balance { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "dateApplied")]
        public string DateApplied { get; set; }
    }
}
