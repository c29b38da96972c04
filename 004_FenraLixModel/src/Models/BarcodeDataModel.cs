using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// The student card number.
    /// </summary>
    public class BarcodeDataModel
    {
        [JsonProperty(PropertyName = "studentCardId")]
        public string StudentCardId { get; set; }
    }
}
