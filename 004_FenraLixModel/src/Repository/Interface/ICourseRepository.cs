using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Course data and contacts for a student.
    /// </summary>
    public interface ICourseRepository : IRepository
    {
        /// <summary>Get current and future courses for the student.</summary>
        /// <returns>Model list of CourseDataModel fulfilling criteria.</returns>
        Task<List<CourseDataModel>> GetCurrentCourses(string stuId);

        /// <summary>Get completed courses for the student for current year.</summary>
        /// <returns>Model list of CourseDataModel fulfilling criteria.</returns>
        Task<List<CourseDataModel>> GetPreviousCourses(string stuId);

        /// <summary>Get course contact details for a given course.</summary>
        /// <returns>List of CourseContactDataModel</returns>
        Task<List<CourseContactDataModel>> GetCourseContacts(string studId, string courseId, string termCode, string offerTypeCode);
    }
}
