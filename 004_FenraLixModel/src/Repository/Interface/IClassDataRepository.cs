using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Class lookups for a student.
    /// </summary>
    public interface IClassDataRepository
    {
        /// <summary>Get users next scheduled class</summary>
        /// <returns>Model list of ClassDataModel</returns>
        Task<List<ClassDataModel>> GetNextClasses(string studentId);

        /// <summary>
        /// Dates are strings; the caller sets their format.
        /// </summary>
        Task<List<ClassDataModel>> GetClassesInDateRange(string studentId, string startDate, string endDate);
    }
}
