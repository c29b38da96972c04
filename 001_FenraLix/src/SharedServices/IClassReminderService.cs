/*
 * Overloads schedule notifications from either class or assessment lists, and one synchronous call
 * cancels all notifications.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Models;

namespace FenraLix.SharedServices
{
    public interface IClassReminderService
    {
        Task ScheduleNotifications(List<ClassModel> classes);
        Task ScheduleNotifications(List<AssessmentModel> assessments);
        void CancellAllNotifications();
    }
}
