/*
 * Declares the asynchronous data-access contract the app's screens call. Most members take a
 * string key first and end with an optional refresh flag that defaults to false, then return a
 * task of a model, a DTO or a list of them. GetLocation has a refresh flag but no key. The
 * room-booking search, booking and cancellation members have neither, so callers cannot ask those
 * to be refreshed through this contract. Custom buttons and push inbox messages are read through
 * tasks but written through synchronous void calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Model.DTO;
using FenraLix.Model.Models;
using FenraLix.NavigationServices;

namespace FenraLix.Persistence
{
    public interface ICacheHelper
    {
        /// <summary>
        /// The flag here is named forceRefresh where other members use refresh, so callers passing
        /// it as a named argument must use this name.
        /// </summary>
        Task<UserTypeDto> GetUserType(string key, string username, bool forceRefresh = false);

        Task<List<CourseDataModel>> GetCurrentCourses(string key, string userId, bool refresh = false);
        Task<List<CourseDataModel>> GetPreviousCourses(string key, string userId, bool refresh = false);

        Task<List<ClassDataDto>> GetNextClasses(string key, string userId, bool refresh = false);
        Task<List<AssessmentDataModel>> GetNextAssessments(string key, string userId, bool refresh = false);
        Task<List<AssessmentDataModel>> GetPreviousAssessments(string key, string userId, bool refresh = false);
        /// <summary>
        /// Start and end dates are plain strings, so the date format is not fixed by this
        /// signature.
        /// </summary>
        Task<List<ClassDataDto>> GetClassesInDateRange(string key, string userId, string startDate, string endDate, bool refresh = false);

        Task<PrintDataModel> GetPrintSummaryData(string key, string username, bool refresh = false);
        Task<List<PrintUsageDataModel>> GetPrintUsageData(string key, string username, bool refresh = false);
        Task<List<PrintAllowanceDataModel>> GetPrintAllowanceData(string key, string username, bool refresh = false);

        /// <summary>
        /// Contacts are looked up by the key and username plus course id, term code and offer type
        /// code.
        /// </summary>
        Task<List<CourseContactDataModel>> GetCourseContacts(string key, string username, string courseId,
            string termCode, string offerTypeCode, bool refresh = false);

        Task<List<NeedToSeriesDto>> GetNeedToSeriesData(string key, string studid, bool refresh = false);

        Task<PCFinderDataModel> GetPCFinderCampuses(string key, bool refresh = false);
        Task<PCFinderDataModel> GetPCFinderPools(string key, string campusid, bool refresh = false);
        Task<PCFinderDataModel> GetPCFinderPoolInfo(string key, string poolid, bool refresh = false);

        Task<List<AnnouncementDataModel>> GetAnnouncements(string key, string userId, bool refresh = false);
        /// <summary>
        /// Returns a list, not a single item, even though it takes one announcement id.
        /// </summary>
        Task<List<AnnouncementDataModel>> GetAnnouncementDetail(string key, string userId, string announceId, bool refresh = false);

        Task<List<RecordingDataModel>> GetRecordings(string key, string courseId, string termCode, bool refresh = false);

        Task<List<DirectoryListingDataModel>> GetDirectorySearch(string key, string searchCriteria, bool refresh = false);

        Task<List<AppPageDataModel>> GetAppPages(string key, bool onCampus, string username, bool refresh = false);

        /// <summary>
        /// The getter yields AppPageModel items, while the setter below accepts an
        /// ObservableCollection of object, so the element types differ between the two signatures.
        /// </summary>
        Task<List<FenraLix.Models.AppPageModel>> GetCustomButtons(string key);
        void SetCustomButtons(string key, System.Collections.ObjectModel.ObservableCollection<object> buttons);

        Task<ItHelpDeskDataModel> GetItHelpDeskData(string key, bool refresh = false);

        Task<LocationDataModel> GetLocation(string campusCode, string buildingCode, bool refresh = false);

        Task<List<LocationDataModel>> GetAllCampuses(string key, bool refresh = false);

        Task<List<NeedToWeeksDataModel>> GetLearningProgressItems(string key, string studid, string studentName,
            string cid, string termCode, string otc, bool refresh = false);

        Task<CampusSecurityDataModel> GetCampusSecurityData(string key, string devicePlatform, bool refresh = false);

        Task<List<RoomBookingLocationDataModel>> GetRoomBookingLocations(string key, bool refresh = false);
        /// <summary>
        /// Parameter name is spelled Paramaters here; callers must use that spelling.
        /// </summary>
        Task<RoomBookingAdvSearchParamDataModel> GetAdvSearchParamaters(string categoryIds, bool incRestrictedRooms);

        Task<RoomBookingSettingsDataModel> GetRoomBookingSettings();
        Task<List<RoomBookingRoomDataModel>> GetRoomBookingSearchResults(string locationIds, bool incRestrictedRooms);
        /// <summary>
        /// Restricted rooms are controlled by two separate flags, and date-time and duration are
        /// passed as strings.
        /// </summary>
        Task<List<RoomBookingRoomDataModel>> GetRoomBookingAdvSearchResults(string locationIds, bool incRestrictedRooms, string datetime, string duration, string room, bool roomIsRestricted);
        Task<RoomBookingRoomDataModel> GetRoomBookingRoomData(string roomId, string datetime);

        /// <summary>
        /// Unlike the lookups, this and CancelRoomBooking change booking state and return response
        /// models.
        /// </summary>
        Task<RoomBookingReserveResponseDataModel> MakeBooking(RoomBookingReserveDataModel payload);

        Task<List<RoomBookingReservationDataModel>> GetRoomBookingReservations(string email);
        Task<RoomBookingCancellationDataModel> CancelRoomBooking(string bookingid);

        Task<AboutDataModel> GetAboutData(string key, bool refresh = false);

        Task<List<LinksDataModel>> GetUsefulAppsLinksData(string key, string platform, bool refresh = false);
        Task<List<LinksDataModel>> GetLinksByKeys(string key, string keys, bool refresh = false);

        Task<List<PushMessage>> GetPushInboxMessages(string key);
        /// <summary>
        /// Takes the whole message list under the key rather than one message, despite the singular
        /// name.
        /// </summary>
        void PersistPushInboxMessage(string key, List<PushMessage> msglist);

        /// <summary>
        /// This is the only member whose name carries the Async suffix, although every member that
        /// returns a Task is awaitable.
        /// </summary>
        Task<LibraryPatronDataModel> GetPatronDetailsAsync(string key, string username, bool refresh = false);

        /// <summary>
        /// Calendar start and end dates are strings, as in GetClassesInDateRange.
        /// </summary>
        Task<List<CalendarDataModel>> GetCalendarItems(string key, string userId, string startDate, string endDate,
            bool refresh = false);

        Task<BarcodeDataModel> GetBarcode(string key, string userId, bool refresh = false);

        Task<ServiceStatusSummaryDataModel> GetServiceStatus(string key, bool refresh = false);
        Task<ServiceStatusDetailDataModel> GetServiceStatusDetail(string key, bool refresh = false);
    }
}
