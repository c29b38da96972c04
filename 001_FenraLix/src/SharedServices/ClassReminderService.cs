/*
 * Turns class and assessment lists into local device notifications and keeps matching entries in
 * the shared "pushmessages" inbox. Each ScheduleNotifications overload reads the reminder interval
 * from secure storage, maps it to an offset in seconds, and returns early when no offset applies.
 * It then rebuilds the inbox, keeping the other kind's messages. For each item it converts the
 * Adelaide-time date to device time, shows a notification and adds a matching inbox message tagged
 * with that date. Class IDs start at 1000 and assessment IDs at 2000, and the inbox is saved only
 * after the whole list is done.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Plugin.LocalNotification;
using FenraLix.Models;
using FenraLix.NavigationServices;
using System.Threading.Tasks;
using System.Linq;
using FenraLix.Enums;
using Xamarin.Essentials;

namespace FenraLix.SharedServices
{
    public class ClassReminderService : IClassReminderService
    {
        /// <summary>
        /// Each list holds the last one passed to its overload; it is replaced on every call and
        /// read only by that call's loop.
        /// </summary>
        private List<ClassModel> _classes;
        private List<AssessmentModel> _assessments;
        private readonly Persistence.ICacheHelper _cacheHelper;


        public ClassReminderService(Persistence.ICacheHelper cacheHelper)
        {
            _cacheHelper = cacheHelper;
        }

        /// <summary>
        /// Cancels every local notification through the plugin, for classes and assessments alike;
        /// the inbox messages stay as they are.
        /// </summary>
        public void CancellAllNotifications()
        {
            NotificationCenter.Current.CancelAll();
        }

        public async Task ScheduleNotifications(List<ClassModel> classes)
        {
            // A null list returns before anything changes. With a valid interval, an empty list
            // still removes the stored class messages and saves the inbox.
            if (classes == null)
            {
                return;
            }

            int timerVal = -1;
            var strInterval = await SecureStorage.GetAsync(FenraLix.Core.StorageKeys.LocalNotificationsInterval);

            _classes = classes;

            ReminderTimeSlots enumTimerVal;
            // The parse result is ignored: if strInterval does not parse, enumTimerVal keeps the
            // enum's default value and goes through the switch like a parsed one.
            Enum.TryParse<ReminderTimeSlots>(strInterval, out enumTimerVal);

            // A negative value is how many seconds before the start to notify, while 1 marks
            // Immediate, which fires five seconds from now. timerVal stays -1 only when the value
            // matches none of the five cases; then nothing is scheduled and the inbox is left
            // untouched.
            switch (enumTimerVal)
            {
                case ReminderTimeSlots.Immediate:
                    timerVal = 1;
                    break;
                case ReminderTimeSlots.ThirtySeconds:
                    timerVal = -30;
                    break;
                case ReminderTimeSlots.OneMinute:
                    timerVal = -60;
                    break;
                case ReminderTimeSlots.OneHour:
                    timerVal = -3600;
                    break;
                case ReminderTimeSlots.TwetyFourHours:
                    timerVal = -86400;
                    break;
            }

            if (timerVal == -1)
            {
                return;
            }


            NavigationServices.SMAPushMessageInbox inbox = new NavigationServices.SMAPushMessageInbox(_cacheHelper, "pushmessages");
            // The shared inbox is reset with only its other messages put back, so scheduling
            // classes replaces the class messages and keeps the assessment ones, and the other way round.
            var otherMessages = inbox.InboxMessages?.Value.Where(x => x.ClassStartDate == null).ToList();
            inbox.Reset();
            otherMessages?.ForEach(inbox.AddNewPushMessage);

            foreach (var cls in _classes)
            {

                DateTime dateOnly = new DateTime(cls.ClassDate.Ticks);



                // The date plus start time is read as Adelaide local time. The IANA zone ID is
                // tried first, and the Windows ID is used when that lookup throws.
                TimeZoneInfo adLocal;
                try
                {
                    adLocal = TimeZoneInfo.FindSystemTimeZoneById("Australia/Adelaide");
                }
                catch(Exception)
                {
                    adLocal = TimeZoneInfo.FindSystemTimeZoneById("Cen. Australia Standard Time");
                }
                DateTime modDate = DateTime.SpecifyKind(dateOnly, DateTimeKind.Unspecified);


                // Every class needs ClassStartTime set; .Value on a null start time throws
                // InvalidOperationException and ends the loop before the inbox is saved.
                var fulllDate = modDate
                .AddHours(cls.ClassStartTime.Value.Hour)
                .AddMinutes(cls.ClassStartTime.Value.Minute)
                .AddSeconds(cls.ClassStartTime.Value.Second);




                // Example: a class at 10:00 Adelaide time with the OneHour setting becomes a UTC
                // instant, moves back 3600 seconds, and is shown in the device's own zone as 09:00
                // Adelaide time.
                DateTime universalTimeClassDT = TimeZoneInfo.ConvertTimeToUtc(fulllDate, adLocal);

                DateTime universalTimeNowDT = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);


                // For Immediate the text gives the real time left until the class; otherwise it
                // gives the interval itself. 3600 seconds has a TotalHours of exactly 1, which is
                // not over 1, so it reads "60 mins"; 86400 gives "1 days", 60 gives "60 secs" and
                // 30 gives "30 secs".
                TimeSpan diff = timerVal == 1 ? (universalTimeClassDT - universalTimeNowDT) : TimeSpan.FromSeconds(-timerVal);
                var hours = diff.TotalDays >= 1
                    ? $"{Math.Round(diff.TotalDays)} days"
                    : diff.TotalHours > 1
                        ? $"{Math.Round(diff.TotalHours)} hrs"
                        : diff.TotalMinutes > 1
                            ? $"{Math.Round(diff.TotalMinutes)} mins"
                            : $"{Math.Round(diff.TotalSeconds)} secs";



                // if timerval is one second, then fire the notification right away
                // else lets fire it 5 seconds from now (minus adjustment)
                var localTime = TimeZoneInfo.ConvertTimeFromUtc(universalTimeClassDT.AddSeconds(timerVal),
                    TimeZoneInfo.Local);


                // The ID is the class's list position plus 1000, so a position keeps the same ID
                // from one run to the next.
                var request = new NotificationRequest
                {
                    NotificationId = _classes.IndexOf(cls) + 1000,
                    Title = "BralaLio",
                    Description = $"You have a class for {cls.SubStrCourseName} on " +
                    $"{cls.ClassDateDayNameStr} in about {hours}.",
                    ReturningData = $"There is a class for {cls.CourseName} - {cls.SubjectArea} on " +
                    $"{cls.ClassDateDayStr}/{cls.ClassDateMonthStr} in {hours}.",
                    NotifyTime = timerVal == 1 ? DateTime.Now.AddSeconds(5) : localTime,
                    BadgeNumber = 1

                };

                
                // Setting ClassStartDate marks this as a class message, which is what the filter
                // above uses to drop it on the next run.
                PushMessage dataModel = new PushMessage
                {
                    MessageBody = request.ReturningData,
                    IsRead = false,
                    Id = request.NotificationId,
                    ClassStartDate = dateOnly
                };
                inbox.AddNewPushMessage(dataModel);


                NotificationCenter.Current.Show(request);

            }


            // Saving once at the end stores the kept messages and all new ones together.
            inbox.SaveInboxMessages();
        }

        public async Task ScheduleNotifications(List<AssessmentModel> assessments)
        {

            if (assessments == null)
            {
                return;
            }


            int timerVal = -1;
            var strInterval = await SecureStorage.GetAsync(FenraLix.Core.StorageKeys.LocalNotificationsInterval);





            _assessments = assessments;
            ReminderTimeSlots enumTimerVal;
            Enum.TryParse<ReminderTimeSlots>(strInterval, out enumTimerVal);

            switch (enumTimerVal)
            {
                case ReminderTimeSlots.Immediate:
                    timerVal = 1;
                    break;
                case ReminderTimeSlots.ThirtySeconds:
                    timerVal = -30;
                    break;
                case ReminderTimeSlots.OneMinute:
                    timerVal = -60;
                    break;
                case ReminderTimeSlots.OneHour:
                    timerVal = -3600;
                    break;
                case ReminderTimeSlots.TwetyFourHours:
                    timerVal = -86400;
                    break;
            }

            if (timerVal == -1)
            {
                return;
            }

            NavigationServices.SMAPushMessageInbox inbox = new NavigationServices.SMAPushMessageInbox(_cacheHelper, "pushmessages");
            // This mirrors the class case: messages with no AssessmentStartDate, such as class
            // messages, are kept and the old assessment ones are dropped.
            var otherMessages = inbox.InboxMessages?.Value.Where(x => x.AssessmentStartDate == null).ToList();
            inbox.Reset();
            otherMessages?.ForEach(inbox.AddNewPushMessage);
            

            foreach (var assessment in _assessments)
            {
                // The full due date and time is used, read as Adelaide local time;
                // StudentsDueDateTime must be set, because .Value on null throws.
                DateTime dateOnly = new DateTime(assessment.StudentsDueDateTime.Value.Ticks);
                DateTime utcDate = DateTime.SpecifyKind(dateOnly, DateTimeKind.Unspecified);

                TimeZoneInfo adLocal;
                try
                {
                    adLocal = TimeZoneInfo.FindSystemTimeZoneById("Australia/Adelaide");
                }
                catch (Exception)
                {
                    adLocal = TimeZoneInfo.FindSystemTimeZoneById("Cen. Australia Standard Time");
                }
                DateTime universalTimeAssessmentDT = TimeZoneInfo.ConvertTimeToUtc(utcDate, adLocal);


                // if timerval is one second, then fire the notification right away
                // else lets fire it 5 seconds from now (minus adjustment)
                var localTime = TimeZoneInfo.ConvertTimeFromUtc(universalTimeAssessmentDT.AddSeconds(timerVal),
                    TimeZoneInfo.Local);

                // Assessment notifications carry no time-until text, take IDs from 2000 so they
                // stay apart from class IDs for lists under 1000, and set an Android icon name.
                var request = new NotificationRequest
                {
                    NotificationId = _assessments.IndexOf(assessment) + 2000,
                    Title = "BralaLio",
                    Description = $"You have an assessment due - {assessment.AssessmentName} on " +
                    $"{assessment.StudentsDueDateAndTimeStr}.",
                    ReturningData = $"There is an assessment due for {assessment.AssessmentName} - " +
                    $"{assessment.CourseName} on {assessment.AssessmentDueDateDayStr}/{assessment.AssessmentDueDateMonthStr}.",
                    NotifyTime = timerVal == 1 ? DateTime.Now.AddSeconds(5) : localTime,
                    Android = new AndroidOptions()
                    {
                        IconName = "ic_bralalio_notify"
                    }
                };


                PushMessage dataModel = new PushMessage
                {
                    MessageBody = request.ReturningData,
                    IsRead = false,
                    Id = request.NotificationId,
                    AssessmentStartDate = dateOnly
                };
                inbox.AddNewPushMessage(dataModel);

                NotificationCenter.Current.Show(request);

            }

            inbox.SaveInboxMessages();
        }
    }
}
