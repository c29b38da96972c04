using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// Where a staff member can be reached.
    /// </summary>
    public class DirectoryLocationDataModel
    {
        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "roomId")]
        public string RoomId { get; set; }

        [JsonProperty(PropertyName = "campus")]
        public string Campus { get; set; }
    }
}
