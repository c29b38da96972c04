/*
 * One allowed booking length in whole minutes, with its text.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingDurationDataModel
    {
        [JsonProperty(PropertyName = "minutes")]
        public int Minutes { get; set; }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
    }
}
