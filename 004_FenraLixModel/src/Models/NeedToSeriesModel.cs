/*
 * A student's need-to progress for one course offering, keyed by subject area, catalog number,
 * course id, term and offer type as in CourseDataModel.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A student's need-to progress for one course.
    /// </summary>
    public class NeedToSeriesModel
    {
        [JsonProperty(PropertyName = "subjectArea")]
        public string SubjectArea { get; set; }

        [JsonProperty(PropertyName = "catalogNumber")]
        public string CatalogNumber { get; set; }

        [JsonProperty(PropertyName = "courseId")]
        public string CourseId { get; set; }

        [JsonProperty(PropertyName = "termCode")]
        public string TermCode { get; set; }

        [JsonProperty(PropertyName = "offerTypeCode")]
        public string OfferTypeCode { get; set; }

        [JsonProperty(PropertyName = "studentId")]
        public string StudentId { get; set; }

        /// <summary>
        /// Progress is a whole-number percentage, one figure for need-to-know items and one for
        /// need-to-do items.
        /// </summary>
        [JsonProperty(PropertyName = "percentageCompletedNTKs")]
        public int PercentageCompletedNTKs { get; set; }

        [JsonProperty(PropertyName = "percentageCompletedNTDs")]
        public int PercentageCompletedNTDs { get; set; }
    }
}
