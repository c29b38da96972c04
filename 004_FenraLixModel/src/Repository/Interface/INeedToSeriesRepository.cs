using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Need-to series for one student.
    /// </summary>
    public interface INeedToSeriesRepository
    {
        /// <summary>Get need to series for current student.</summary>
        /// <returns>Model list of NeedToSeriesModel fulfilling criteria.</returns>
        Task<List<NeedToSeriesModel>> GetNeedToSeriesData(string studid);
    }
}
