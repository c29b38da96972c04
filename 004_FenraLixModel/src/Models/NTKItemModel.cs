/*
 * One need-to-know item within a week: its text, an Index for ordering, the WeekId of its week,
 * the calling student's record and its need-to-do items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One need-to-know item of a week, with its need-to-do items and the calling student's progress.
    /// </summary>
    public class NTKItemModel
    {
        /// <summary>
        /// Ids are long here and in NeedToWeeksDataModel, so WeekId matches a week's Id without
        /// conversion.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// ActiveFlag is stored as sent; nothing in this model filters on it.
        /// </summary>
        [JsonProperty(PropertyName = "activeFlag")]
        public bool ActiveFlag { get; set; }

        [JsonProperty(PropertyName = "index")]
        public int Index { get; set; }

        [JsonProperty(PropertyName = "weekId")]
        public long WeekId { get; set; }

        /// <summary>
        /// Student and NeedToDoList are null when their JSON fields are missing.
        /// </summary>
        [JsonProperty(PropertyName = "student")]
        public NeedToStudentItemModel Student { get; set; }

        [JsonProperty(PropertyName = "needToDoList")]
        public List<NTDItemModel> NeedToDoList { get; set; }
    }
}
