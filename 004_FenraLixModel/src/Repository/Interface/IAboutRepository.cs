/*
 * Fetches the about-page data asynchronously, taking no arguments.
 */
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface IAboutRepository
    {
        Task<AboutDataModel> GetAboutData();
    }
}
