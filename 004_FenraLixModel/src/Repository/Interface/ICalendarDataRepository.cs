/*
 * Fetches a student's calendar items between two dates passed as strings, leaving their format to
 * the implementation.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface ICalendarDataRepository
    {
        Task<List<CalendarDataModel>> GetCalendarItems(string studentId, string startDate, string endDate);
    }
}
