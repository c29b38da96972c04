/*
 * String keys for message-center messages, plus a type pairing a type name with a message body.
 */
namespace FenraLix.NavigationServices
{
    public class MessageCenterTypes
    {
        public string Typename { get; set; }
        public string MessageBody { get; set; }
    }

    public class Messages
    {
        public const string EnableNotifications = "EnableNotifications";
        public const string HandleNotifications = "HandleNotifications";
        /// <summary>
        /// The value differs from the constant's name, so subscribers must match the string value.
        /// </summary>
        public const string HandleCoursePopUpNotifications = "CoursePopButtonSelected";
        public const string AppVersionCheck = "AppVersionCheck";
    }
}
