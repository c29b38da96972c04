using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// Where a course contact can be reached.
    /// </summary>
    public class CourseContactLocationDataModel
    {
        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "roomId")]
        public string RoomId { get; set; }

        [JsonProperty(PropertyName = "campus")]
        public string Campus { get; set; }
    }
}
