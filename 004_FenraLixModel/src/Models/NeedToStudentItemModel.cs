/*
 * Per-student completion state read from JSON; CompletedDate stays a raw string and is never
 * parsed into a DateTime here.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class NeedToStudentItemModel
    {
        [JsonProperty(PropertyName = "studentId")]
        public string StudentId { get; set; }

        [JsonProperty(PropertyName = "isComplete")]
        public bool IsComplete { get; set; }

        [JsonProperty(PropertyName = "completedDate")]
        public string CompletedDate { get; set; }
    }
}
