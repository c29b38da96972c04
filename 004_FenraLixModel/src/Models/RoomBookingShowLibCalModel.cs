/*
 * Holds one boolean read from the showlibcalflag key.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingShowLibCalModel
    {
        [JsonProperty(PropertyName ="showlibcalflag")]
        public bool ShowLibCalFlag { get; set; }
    }
}
