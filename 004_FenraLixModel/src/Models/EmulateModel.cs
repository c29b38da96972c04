/*
 * The answer to a request to act as a student: the student's username, id and cohort flag, plus an
 * ErrorMessage field.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// The answer to an emulation request.
    /// </summary>
    public class EmulateModel
    {
        [JsonProperty(PropertyName = "emulateStudentUsername")]
        public string EmulateStudentUsername { get; set; }

        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty(PropertyName = "emulateStudentId")]
        public string EmulateStudentId { get; set; }

        /// <summary>
        /// The cohort flag is text; CustomizeButtonHelper compares such a flag with
        /// StudentEnrolmentType.U.ToString().
        /// </summary>
        [JsonProperty(PropertyName = "studentCohortFlag")]
        public string StudentCohortFlag { get; set; }
    }
}
