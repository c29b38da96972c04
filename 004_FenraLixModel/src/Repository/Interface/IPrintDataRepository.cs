/*
 * Declares asynchronous print data lookups keyed by a student username: one summary object, plus
 * lists of usage and allowance records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Model.Models;


namespace FenraLix.Model.Repository.Interface
{
    public interface IPrintDataRepository
    {
        Task<PrintDataModel> GetPrintSummaryData(string studentUsername);
        Task<List<PrintUsageDataModel>> GetPrintUsageData(string studentUsername);
        Task<List<PrintAllowanceDataModel>> GetPrintAllowanceData(string studentUsername);
    }
}
