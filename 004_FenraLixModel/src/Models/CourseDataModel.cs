/*
 * One course enrolment read from the back end's JSON by the camelCase names in the attributes;
 * identifiers, links and grades all stay strings.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One course enrolment as sent by the back end.
    /// </summary>
    public class CourseDataModel
    {
        /// <summary>
        /// CourseId, TermCode and OfferTypeCode together form the course key that NeedToSeriesModel
        /// and NeedToWeeksDataModel also carry.
        /// </summary>
        [JsonProperty(PropertyName = "courseId")]
        public string CourseId { get; set; }

        [JsonProperty(PropertyName = "termCode")]
        public string TermCode { get; set; }

        [JsonProperty(PropertyName = "offerTypeCode")]
        public string OfferTypeCode { get; set; }

        [JsonProperty(PropertyName = "courseName")]
        public string CourseName { get; set; }

        [JsonProperty(PropertyName = "studyPeriod")]
        public string StudyPeriod { get; set; }

        /// <summary>
        /// CourseYear is text here, unlike the int CourseYear in AssessmentDataModel.
        /// </summary>
        [JsonProperty(PropertyName = "courseYear")]
        public string CourseYear { get; set; }

        [JsonProperty(PropertyName = "subjectArea")]
        public string SubjectArea { get; set; }

        [JsonProperty(PropertyName = "catalogNumber")]
        public string CatalogNumber { get; set; }

        /// <summary>
        /// CareerTermStartDate is not nullable, so an absent value becomes DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "careerTermStartDate")]
        public DateTime CareerTermStartDate { get; set; }

        /// <summary>
        /// The course links are strings, not Uri, so each must be parsed before
        /// BrowserActions.TryOpenBrowser, which takes a Uri, can open it.
        /// </summary>
        [JsonProperty(PropertyName = "moodleCourseUrl")]
        public string MoodleCourseUrl { get; set; }

        [JsonProperty(PropertyName = "courseGrade")]
        public string CourseGrade { get; set; }

        [JsonProperty(PropertyName = "programCode")]
        public string ProgramCode { get; set; }

        [JsonProperty(PropertyName = "programName")]
        public string ProgramName { get; set; }

        [JsonProperty(PropertyName = "courseOutlineUrl")]
        public string CourseOutlineUrl { get; set; }

        [JsonProperty(PropertyName = "eReadingsUrl")]
        public string EReadingsUrl { get; set; }

        /// <summary>
        /// The JSON name here is all lower case, "mceurl", unlike the camelCase names elsewhere,
        /// and the attribute must keep that spelling.
        /// </summary>
        [JsonProperty(PropertyName = "mceurl")]
        public string MCEUrl { get; set; }

        [JsonProperty(PropertyName = "moodleEnvironment")]
        public string MoodleEnvironment { get; set; }

        [JsonProperty(PropertyName = "bfs")]
        public string BFS { get; set; }
    }
}
