/*
 * Newtonsoft.Json reads each assessment from the back end's JSON by the camelCase names in the
 * attributes, so a renamed JSON field silently leaves its property at the default.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One assessment as sent by the back end; IsExam arrives as text ("1" is an exam).
    /// </summary>
    public class AssessmentDataModel
    {
        /// <summary>
        /// The dates are nullable, so a date that is null or absent stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "studentsDueDateTime")]
        public DateTime? StudentsDueDateTime { get; set; }

        [JsonProperty(PropertyName = "assessmentOpenDateTime")]
        public DateTime? AssessmentOpenDateTime { get; set; }

        /// <summary>
        /// The global and individual extension dates are separate fields; this model does not
        /// combine them with the due date.
        /// </summary>
        [JsonProperty(PropertyName = "globalExtensionDateTime")]
        public DateTime? GlobalExtensionDateTime { get; set; }

        [JsonProperty(PropertyName = "individualExtensionDateTime")]
        public DateTime? IndividualExtensionDateTime { get; set; }

        /// <summary>
        /// IsExam is text, so checks must compare strings; reading it as a bool would not work.
        /// </summary>
        [JsonProperty(PropertyName = "isExam")]
        public string IsExam { get; set; }

        [JsonProperty(PropertyName = "assessmentName")]
        public string AssessmentName { get; set; }

        [JsonProperty(PropertyName = "courseName")]
        public string CourseName { get; set; }

        [JsonProperty(PropertyName = "moodleCourseModuleId")]
        public string MoodleCourseModuleId { get; set; }

        [JsonProperty(PropertyName = "submissionStatus")]
        public string SubmissionStatus { get; set; }

        /// <summary>
        /// The extension and submit links are strings, not Uri, and must be parsed before they can
        /// be passed to BrowserActions.TryOpenBrowser.
        /// </summary>
        [JsonProperty(PropertyName = "extensionUrl")]
        public string ExtensionUrl { get; set; }

        [JsonProperty(PropertyName = "submitUrl")]
        public string SubmitUrl { get; set; }

        [JsonProperty(PropertyName = "grade")]
        public string Grade { get; set; }

        /// <summary>
        /// CourseYear is an int here but a string in CourseDataModel, so matching the two by year
        /// needs a conversion.
        /// </summary>
        [JsonProperty(PropertyName = "courseYear")]
        public int CourseYear { get; set; }

        [JsonProperty(PropertyName = "termCode")]
        public string TermCode { get; set; }

        /// <summary>
        /// SubmissionOpen is not nullable, so an absent field reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "submissionOpen")]
        public bool SubmissionOpen { get; set; }

        [JsonProperty(PropertyName = "assessmentType")]
        public string AssessmentType { get; set; }
    }
}
