/*
 * Reminder offsets counted in seconds, from Immediate at 1 up to 86400.
 */
namespace FenraLix.Enums
{
    public enum ReminderTimeSlots
    {
        Immediate = 1,
        ThirtySeconds = 30,
        OneMinute = 60,
        OneHour = 3600,
        TwetyFourHours = 86400
    }
}
