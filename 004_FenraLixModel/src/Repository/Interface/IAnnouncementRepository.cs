using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    /// <summary>
    /// Announcements for a student.
    /// </summary>
    public interface IAnnouncementRepository
    {
        /// <summary>Get news feed headlines</summary>
        /// <returns>Model list of AnnouncementDataModel fulfilling criteria.</returns>
        Task<List<AnnouncementDataModel>> GetAnnouncements(string studentId);

        /// <returns>Model list of AnnouncementDataModel fulfilling criteria.</returns>
        Task<List<AnnouncementDataModel>> GetAnnouncementDetail(string studentId, string announceId);
    }
}
