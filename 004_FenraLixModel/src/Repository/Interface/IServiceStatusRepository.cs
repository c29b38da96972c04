/*
 * Declares two parameterless asynchronous service status reads, one returning a summary and one
 * returning detail.
 */
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface IServiceStatusRepository
    {
        Task<ServiceStatusSummaryDataModel> GetServiceStatus();
        Task<ServiceStatusDetailDataModel> GetServiceStatusDetail();
    }
}
