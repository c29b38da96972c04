/*
 * Asynchronously returns a single BarcodeDataModel for the given student id.
 */
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface IBarcodeRepository
    {
        /// <summary>Get barcode data.</summary>
        /// <returns>Model BarcodeDataModel</returns>
        Task<BarcodeDataModel> GetBarcode(string studentId);
    }
}
