// Stand-in for Plugin.LocalNotification (not served here): the members FenraLix calls. See README.md.
using System;
using System.Collections.Generic;

namespace Plugin.LocalNotification
{
    public class AndroidOptions
    {
        public string IconName { get; set; }
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ReturningData { get; set; }

        public DateTime? NotifyTime { get; set; }

        public int BadgeNumber { get; set; }

        public AndroidOptions Android { get; set; } = new AndroidOptions();
    }

    public interface INotificationService
    {
        bool Show(NotificationRequest notificationRequest);

        bool CancelAll();
    }

    public static class NotificationCenter
    {
        public static INotificationService Current { get; } = new ListNotificationService();
    }

    /// <summary>
    /// Keeps the scheduled notifications in a list and prints each one. A request with the id of a
    /// scheduled one replaces it, as on a device.
    /// </summary>
    internal class ListNotificationService : INotificationService
    {
        private readonly object _gate = new object();
        private readonly List<NotificationRequest> _pending = new List<NotificationRequest>();

        public bool Show(NotificationRequest notificationRequest)
        {
            if (notificationRequest == null)
            {
                throw new ArgumentNullException(nameof(notificationRequest));
            }

            lock (_gate)
            {
                _pending.RemoveAll(n => n.NotificationId == notificationRequest.NotificationId);
                _pending.Add(notificationRequest);
            }

            // Nothing is shown at NotifyTime: the request is only printed when scheduled, whereas
            // the plugin raises it on the device at that time.
            var when = notificationRequest.NotifyTime.HasValue
                ? notificationRequest.NotifyTime.Value.ToString("yyyy-MM-dd HH:mm:ss")
                : "now";
            Console.Out.WriteLine($"Notification {notificationRequest.NotificationId} at {when}: {notificationRequest.Title}: {notificationRequest.Description}");
            return true;
        }

        public bool CancelAll()
        {
            lock (_gate)
            {
                _pending.Clear();
            }
            return true;
        }
    }
}
