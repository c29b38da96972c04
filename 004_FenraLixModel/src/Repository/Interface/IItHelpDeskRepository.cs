using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// IT help desk contact and pool data.
    /// </summary>
    public interface IItHelpDeskRepository
    {
        /// <summary>Get IT help desk data such as phone, pc pools etc.</summary>
        /// <returns>Model ItHelpDeskDataModel</returns>
        Task<ItHelpDeskDataModel> GetItHelpDeskData();
    }
}
