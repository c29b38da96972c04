using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Checklist weeks and completion updates.
    /// </summary>
    public interface INeedToWeeksRepository
    {
        /// <summary>Get unit weeks for a given course, subject.</summary>
        /// <returns>Model list of NeedToWeeksDataModel fulfilling criteria.</returns>
        Task<List<NeedToWeeksDataModel>> GetNeedToWeeks(string studid, string studentName, string cid, string termCode, string otc);

        /// <summary>Update a need to know item's status complete.</summary>
        Task<bool> UpdateNeedToKnow(string studid, string studentName, bool iscomplete, string itemid);

        /// <summary>Update a need to do item's status complete.</summary>
        Task<bool> UpdateNeedToDo(string studid, string studentName, bool iscomplete, string itemid);
    }
}
