using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Assessments for a student, split into upcoming and past.
    /// </summary>
    public interface IAssessmentDataRepository
    {
        /// <summary>Get users next due assessments</summary>
        /// <returns>Model list of AssessmentDataModel fulfilling criteria.</returns>
        Task<List<AssessmentDataModel>> GetNextAssessments(string studentId);

        /// <summary>Get users previous assessments</summary>
        /// <returns>Model list of AssessmentDataModel fulfilling criteria.</returns>
        Task<List<AssessmentDataModel>> GetPreviousAssessments(string studentId);
    }
}
