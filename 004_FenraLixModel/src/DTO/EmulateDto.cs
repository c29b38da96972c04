/*
 * Result of emulating a student: the emulated username and id, cohort flag, and an error message
 * field.
 */
namespace FenraLix.Model.DTO
{
    public class EmulateDto
    {
        public string EmulateStudentUsername { get; set; }
        public string ErrorMessage { get; set; }
        public string EmulateStudentId { get; set; }
        public string StudentCohortFlag { get; set; }
    }
}
