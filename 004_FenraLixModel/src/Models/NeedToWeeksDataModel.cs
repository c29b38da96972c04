/*
 * One week of a course's need-to plan, keyed to the course by CourseId, TermCode and
 * OfferTypeCode, holding that week's need-to-know items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One need-to week of a course, with its need-to-know items.
    /// </summary>
    public class NeedToWeeksDataModel
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "courseId")]
        public string CourseId { get; set; }

        [JsonProperty(PropertyName = "termCode")]
        public string TermCode { get; set; }

        [JsonProperty(PropertyName = "offerTypeCode")]
        public string OfferTypeCode { get; set; }

        /// <summary>
        /// Index gives the week's position without parsing its dates.
        /// </summary>
        [JsonProperty(PropertyName = "index")]
        public int Index { get; set; }

        /// <summary>
        /// StartDate and EndDate are text, so comparing weeks by date needs parsing first.
        /// </summary>
        [JsonProperty(PropertyName = "startDate")]
        public string StartDate { get; set; }

        [JsonProperty(PropertyName = "endDate")]
        public string EndDate { get; set; }

        /// <summary>
        /// NTKItemModel items whose WeekId matches this week's Id; the list is null when absent.
        /// </summary>
        [JsonProperty(PropertyName = "needToKnowList")]
        public List<NTKItemModel> NeedToKnowList { get; set; }
    }
}
