/*
 * Gathers the string keys under which app data and settings are saved and looked up, so every
 * reader and writer of an item uses the same text. Most are constants, whose values are compiled
 * into any code that uses them; the last two are plain static fields. The values do not always
 * echo the field names, so refer to a key by its field rather than by guessing its text.
 */
namespace FenraLix.Core
{
    public static class StorageKeys
    {
        // graph data
        public const string GraphToken = "graph_token";

        /// <summary>
        /// Its value is "graph_account_name", not a form of the field name; lookups match the text,
        /// not the name.
        /// </summary>
        public const string LoggedInUsername = "graph_account_name";

        public const string LoggedInUserDisplayName = "graph_display_name";

        public const string LoggedInUserGivenName = "graph_given_name";

        public const string LoggedInUserSurname = "graph_surname";

        public const string LoggedInUserEmail = "graph_mail";

        // what type a user is
        public const string UserId = "user_id";

        // Emulate to view other user info
        public const string IsEmulate = "isEmulate";

        /// <summary>
        /// The emulated student's name and id each have their own key, separate from the IsEmulate
        /// flag.
        /// </summary>
        public const string EmulateStudentName = "emulatestudentname";

        public const string EmulateStudentId = "emulatestudentid";

        public const string PersistCredentials = "persistcredentials";

        public const string EnableBiometrics = "enablebiometrics";

        public const string OnCampusStatus = "OnCampusStatus";

        public const string UserType = "user_type";

        // new app
        public const string CurrentCourses = "curr_courses";

        /// <summary>
        /// Each value must stay distinct, because two fields with the same text would read and
        /// write the same entry.
        /// </summary>
        public const string PreviousCourses = "prev_courses";

        // new app
        public const string NextClasses = "next_classes";

        public const string NextAssessments = "next_assessments";

        public const string PreviousAssessments = "prev_assessments";
        /// <summary>
        /// If a value here changes, lookups with the new text no longer find data stored under the
        /// old one.
        /// </summary>
        public const string ClassesDateRange = "classes";

        public const string PrintSummary = "print_summary";

        public const string PrintUsage = "print_usage";

        // maximum pages per month
        public const string PrintAllowance = "print_allow";

        public const string CourseContacts = "course_contacts";

        // Need TO series announcement page
        public const string NeedToSeriesData = "needtos";

        // PC Finder
        public const string PCFinderCampuses = "pcfinder_campuses";

        public const string PCFinderPools = "pcfinder_pools";

        public const string PCFinderPoolInfo = "pcfinder_poolinfo";

        // Announcements
        public const string Announcements = "announcements";

        public const string AnnouncementDetail = "announcement_detail";

        // Recordings
        public const string Recordings = "recordings";

        // Directory
        public const string DirectorySearch = "directory_search";

        // Styling of Home screen buttons
        public const string CustomButtons = "custom_buttons";

        // Page Navigation
        public const string AppPages = "app_pages";

        // Learning Progress
        public const string LearningProgress = "lrnprgrss";

        // Help Desk
        public const string ITHelpDesk = "ithelpdesk";

        // Campus Security
        public const string CampusSecurity = "campus_security";

        // these are now called Legacy Room Booking, as they differ from the new system
        public const string LegacyRoomBookingCampuses = "roombooking_campuses";

        public const string LegacyRoomBookingSearch = "roombooking_search";

        public const string LegacyRoomBookingBook = "roombooking_book";

        /// <summary>
        /// The entries from here on have no grouping comments, but each still needs a value
        /// distinct from every other key.
        /// </summary>
        public const string About = "about";
        public const string UsefulAppsLinks = "useful_appslinks";
        public const string LibraryLoans = "libloans";
        public const string AllCampusMaps = "all_cmapus_maps";
        public const string HeaderButton = "header_button";
        public const string CalendarItems = "calendar_items";
        public const string Barcode = "barcode";
        public const string RoomBookingLocations = "roombooking_locations";
        public const string ServiceStatus = "service_status";
        public const string ServiceStatusDetail = "service_status_detail";

        /// <summary>
        /// This is static but neither const nor readonly, so any code can reassign it at runtime.
        /// It also can't serve as a case label or attribute argument.
        /// </summary>
        public static string LocalNotificationsReset = "LocalNotificationsReset";
        public static string LocalNotificationsInterval = "LocalNotificationsInterval";
    }
}
