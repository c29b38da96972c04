/*
 * Turns a reminder time slot into the text shown for it. Label is rebuilt from TimeInterval on
 * each read, so it follows any later change to the slot.
 */
using FenraLix.Enums;

namespace FenraLix.Models
{
    public class LocalNotificationsScheduleModel
    {
        public ReminderTimeSlots TimeInterval { get; set; }
        public string Label
        {
            get
            {
                return GetLabel();
            }
        }

        private string GetLabel()
        {
            switch(TimeInterval)
            {
                case ReminderTimeSlots.Immediate:
                    return "Immediately";
                case ReminderTimeSlots.ThirtySeconds:
                    return "30 Seconds before";
                case ReminderTimeSlots.OneMinute:
                    return "1 Minute before";
                case ReminderTimeSlots.OneHour:
                    return "1 Hour before";
                case ReminderTimeSlots.TwetyFourHours:
                    return "24 Hours before";
                // A slot without a case here falls back to its enum member name, or to its number
                // if the value is not a defined member.
                default:
                    return TimeInterval.ToString();
            }
        }
    }
}
