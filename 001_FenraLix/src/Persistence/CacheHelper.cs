/*
 * Sits between callers and the data repositories, answering each request either through the shared
 * cache storage manager or straight from a repository. Most getters follow one shape. With refresh
 * false, they hand GetData the caller's key, a number (5, or 10 in two methods) and a fetch
 * delegate with its arguments. With refresh true, they call the repository, map the result with
 * AutoMapper where needed, store it with AddToCache under the same key and return it. Room booking
 * calls and the directory search skip the manager. Push messages and custom buttons exist only as
 * what the manager holds under their keys.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using FenraLix.Model;
using FenraLix.Model.DTO;
using FenraLix.Model.Models;
using FenraLix.Model.Repository.Interface;
using System.Collections.ObjectModel;
using AutoMapper;
using FenraLix.Core;
using FenraLix.Models;
using FenraLix.NavigationServices;

namespace FenraLix.Persistence

{
    /// <summary>
    /// Implements ICacheHelper with one cache storage manager and one repository per data area. It
    /// keeps no data of its own between calls, so every cached value lives in the manager and is
    /// reached only through the key string the caller passes.
    /// </summary>
    public class CacheHelper : ICacheHelper
    {
        /// <summary>
        /// Used for both reads (GetData) and writes (AddToCache). Apart from GetLocation, the key
        /// handed to it always comes from the caller and is never built from the other arguments
        /// here.
        /// </summary>
        private readonly ICacheStorageManager _cacheStorageManager;
        private readonly IUserRepository _userRepository;
        private readonly ICourseRepository _courseRepository;
        private readonly IClassDataRepository _classDataRepository;
        private readonly IAssessmentDataRepository _assessmentDataRepository;
        private readonly IPrintDataRepository _printDataRepository;
        private readonly INeedToSeriesRepository _needToSeriesRepository;
        private readonly IPCFinderRepository _pcFinderRepository;
        private readonly IAnnouncementRepository _announcementRepository;
        private readonly IRecordingRepository _recordingRepository;
        private readonly IDirectoryRepository _directoryRepository;
        private readonly IAppPageRepository _appPageRepository;
        private readonly INeedToWeeksRepository _needToWeeksRepository;
        private readonly IItHelpDeskRepository _itHelpDeskRepository;
        private readonly ICampusSecurityRepository _campusSecurityRepository;
        private readonly IRoomBookingRepository _roomBookingRepository;
        private readonly IAboutRepository _aboutRepository;
        private readonly ILinksRepository _linksRepository;
        private readonly ILibraryPatronRepository _libraryPatronRepository;
        private readonly ILocationRepository _locationRepository;
        private readonly ICalendarDataRepository _calendarRepository;
        private readonly IBarcodeRepository _barcodeRepository;
        private readonly IServiceStatusRepository _serviceStatusRepository;

        /// <summary>
        /// Assigns each injected dependency to its field without checking for null. A missing
        /// dependency therefore shows up as a NullReferenceException only when a method that uses
        /// it runs, not at construction.
        /// </summary>
        public CacheHelper(ICacheStorageManager cacheStorageManager,
            IUserRepository userRepository,
            ICourseRepository courseRepository,
            IClassDataRepository classDataRepository,
            IAssessmentDataRepository assessmentDataRepository,
            IPrintDataRepository printDataRepository,
            INeedToSeriesRepository needToSeriesRepository,
            IPCFinderRepository pcFinderRepository,
            IAnnouncementRepository announcementRepository,
            IRecordingRepository recordingRepository,
            IDirectoryRepository directoryRepository,
            IAppPageRepository appPageRepository,
            INeedToWeeksRepository needToWeeksRepository,
            IItHelpDeskRepository itHelpDeskRepository,
            ICampusSecurityRepository campusSecurityRepository,
            IRoomBookingRepository roomBookingRepository,
            IAboutRepository aboutRepository,
            ILinksRepository linksRepository,
            ILibraryPatronRepository libraryPatronRepository,
            ILocationRepository locationRepository,
            ICalendarDataRepository calendarRepository,
            IBarcodeRepository barcodeRespoitory,
            IServiceStatusRepository serviceStatusRepository)
        {
            _cacheStorageManager = cacheStorageManager;
            _userRepository = userRepository;
            _courseRepository = courseRepository;
            _classDataRepository = classDataRepository;
            _assessmentDataRepository = assessmentDataRepository;
            _printDataRepository = printDataRepository;
            _needToSeriesRepository = needToSeriesRepository;
            _pcFinderRepository = pcFinderRepository;
            _announcementRepository = announcementRepository;
            _recordingRepository = recordingRepository;
            _directoryRepository = directoryRepository;
            _appPageRepository = appPageRepository;
            _needToWeeksRepository = needToWeeksRepository;
            _itHelpDeskRepository = itHelpDeskRepository;
            _campusSecurityRepository = campusSecurityRepository;
            _roomBookingRepository = roomBookingRepository;
            _aboutRepository = aboutRepository;
            _linksRepository = linksRepository;
            _libraryPatronRepository = libraryPatronRepository;
            _locationRepository = locationRepository;
            _calendarRepository = calendarRepository;
            _barcodeRepository = barcodeRespoitory;
            _serviceStatusRepository = serviceStatusRepository;
        }

        public async Task<List<CourseDataModel>> GetCurrentCourses(string key, string userId, bool refresh = false)
        {
            // The default path leaves the choice between a stored entry and a fresh fetch to
            // GetData. The delegate receives the object array built at the end of the call and
            // reads userId back out as args[0].
            if (refresh == false)
            {
                // The `as string` cast yields null instead of throwing if args[0] is not a string,
                // so the repository would then be called with a null user id.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _courseRepository.GetCurrentCourses(args[0] as string), new object[] { userId });
            }
            else
            {
                // The repository is queried first and the cache written only after it returns. If
                // the query throws, the exception propagates out of the await and AddToCache is
                // never reached for this call.
                var result = await _courseRepository.GetCurrentCourses(userId);
                // Whatever the repository returned, including null or an empty list, is handed to
                // AddToCache unchanged and then returned to the caller.
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        /// <summary>
        /// Same two-path shape as GetCurrentCourses, calling GetPreviousCourses on the course
        /// repository. The key is the only thing distinguishing this list from the current-courses
        /// list in the manager.
        /// </summary>
        public async Task<List<CourseDataModel>> GetPreviousCourses(string key, string userId, bool refresh = false)
        {
            if (refresh == false)
            {
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _courseRepository.GetPreviousCourses(args[0] as string), new object[] { userId });
            }
            else
            {
                var result = await _courseRepository.GetPreviousCourses(userId);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<ClassDataDto>> GetNextClasses(string key, string userId, bool refresh = false)
        {
            if (refresh == false)
            {
                // The repository result is mapped to List<ClassDataDto> inside the delegate. Both
                // branches therefore keep the mapped DTO list under key, and the stored type is
                // the same whichever path wrote it.
                return await _cacheStorageManager.GetData(key, 5, async (args) => { var data = await _classDataRepository.GetNextClasses(args[0] as string); return Mapper.Map<List<ClassDataDto>>(data); }, new object[] { userId });
            }
            else
            {
                var data = await _classDataRepository.GetNextClasses(userId);
                // Relies on AutoMapper's static Mapper already being configured with a map from
                // the repository's class type to ClassDataDto; the call fails otherwise.
                var result = Mapper.Map<List<ClassDataDto>>(data);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        /// <summary>
        /// No mapping step here: the repository already returns AssessmentDataModel items, which
        /// are stored and returned as they come.
        /// </summary>
        public async Task<List<AssessmentDataModel>> GetNextAssessments(string key, string userId, bool refresh = false)
        {
            if (refresh == false)
            {
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _assessmentDataRepository.GetNextAssessments(args[0] as string), new object[] { userId });
            }
            else
            {
                var result = await _assessmentDataRepository.GetNextAssessments(userId);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        /// <summary>
        /// Twin of GetNextAssessments for past assessments; only the repository method differs.
        /// </summary>
        public async Task<List<AssessmentDataModel>> GetPreviousAssessments(string key, string userId, bool refresh = false)
        {
            if (refresh == false)
            {
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _assessmentDataRepository.GetPreviousAssessments(args[0] as string), new object[] { userId });
            }
            else
            {
                var result = await _assessmentDataRepository.GetPreviousAssessments(userId);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<ClassDataDto>> GetClassesInDateRange(string key, string userId, string startDate, string endDate, bool refresh = false)
        {
            if (refresh == false)
            {
                // The three values travel as args[0], args[1] and args[2] in the order userId,
                // startDate, endDate, matching the repository's parameter order. Reordering the
                // array without the lambda would swap the dates. The dates stay strings and are
                // passed through unparsed. They are not folded into key here, so each range needs
                // its own key from the caller.
                return await _cacheStorageManager.GetData(key, 5, async (args) => { var data = await _classDataRepository.GetClassesInDateRange(args[0] as string, args[1] as string, args[2] as string); return Mapper.Map<List<ClassDataDto>>(data); }, new object[] { userId, startDate, endDate });
            }
            else
            {
                var data = await _classDataRepository.GetClassesInDateRange(userId, startDate, endDate);
                var result = Mapper.Map<List<ClassDataDto>>(data);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<PrintDataModel> GetPrintSummaryData(string key, string username, bool refresh = false)
        {
            if (refresh == false)
            {
                // The delegate uses the captured username directly rather than reading args[0].
                // Both hold the same value, so the fetch sees the same user either way.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _printDataRepository.GetPrintSummaryData(username), new object[] { username });
            }
            else
            {
                var result = await _printDataRepository.GetPrintSummaryData(username);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<PrintUsageDataModel>> GetPrintUsageData(string key, string username, bool refresh = false)
        {
            if (refresh == false)
            {
                // Same shape as GetPrintSummaryData, but it returns the usage list.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _printDataRepository.GetPrintUsageData(username), new object[] { username });
            }
            else
            {
                var result = await _printDataRepository.GetPrintUsageData(username);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<PrintAllowanceDataModel>> GetPrintAllowanceData(string key, string username, bool refresh = false)
        {
            if (refresh == false)
            {
                // Allowance variant. On refresh, the fresh list is written under key in place of
                // anything fetched earlier for it.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _printDataRepository.GetPrintAllowanceData(username), new object[] { username });
            }
            else
            {
                var result = await _printDataRepository.GetPrintAllowanceData(username);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<CourseContactDataModel>> GetCourseContacts(
            string key,
            string username,
            string courseId,
            string termCode,
            string offerTypeCode,
            bool refresh = false)
        {
            if (refresh == false)
            {
                // Only username goes into the argument array, while the delegate captures all four
                // parameters itself. Nothing here combines courseId, termCode or offerTypeCode
                // with key, so the caller must supply a distinct key per course and offer.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _courseRepository.GetCourseContacts(username, courseId, termCode, offerTypeCode), new object[] { username });
            }
            else
            {
                var result = await _courseRepository.GetCourseContacts(username, courseId, termCode, offerTypeCode);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<UserTypeDto> GetUserType(string key, string arguments, bool forceRefresh = false)
        {
            // This method uses forceRefresh rather than refresh. Both branches assign model, so
            // there is a single return at the end.
            UserTypeDto model = null;

            if (!forceRefresh)
            {
                // Passes 10 instead of the 5 used elsewhere. The arguments string is handed over
                // on its own rather than inside an object array, and the delegate reads it back as
                // args[0]. The repository result is mapped to UserTypeDto before GetData returns
                // it.
                var result = await _cacheStorageManager.GetData(key, 10, async (args) => { var data = await _userRepository.GetUserType(args[0] as string); return Mapper.Map<UserTypeDto>(data); }, arguments);

                model = result;
            }
            else
            {
                // On refresh, the raw string goes straight to the repository. AddToCache stores
                // the mapped DTO, not the repository type, matching what the default path yields.
                var data = await _userRepository.GetUserType(arguments);
                model = Mapper.Map<UserTypeDto>(data);

                _cacheStorageManager.AddToCache(key, model);
            }

            return model;
        }

        public async Task<List<NeedToSeriesDto>> GetNeedToSeriesData(string key, string studid, bool refresh = false)
        {
            // model stays null on the default path, which returns early. Only the refresh branch
            // assigns it, and the final return serves that branch.
            List<NeedToSeriesDto> model = null;
            if (!refresh)
            {
                // Also passes 10. studid goes in as a single string, read back as args[0], and the
                // repository list is mapped to List<NeedToSeriesDto>.
                var result = await _cacheStorageManager.GetData(key, 10, async (args) => { var data = await _needToSeriesRepository.GetNeedToSeriesData(args[0] as string); return Mapper.Map<List<NeedToSeriesDto>>(data); }, studid);
                return result;
            }
            else
            {
                var data = await _needToSeriesRepository.GetNeedToSeriesData(studid);
                model = Mapper.Map<List<NeedToSeriesDto>>(data);

                _cacheStorageManager.AddToCache(key, model);
            }

            return model;
        }

        public async Task<PCFinderDataModel> GetPCFinderCampuses(string key, bool refresh = false)
        {
            if (refresh == false)
            {
                // The campus query takes no parameters, so no argument array is passed and the
                // delegate reads nothing from args.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _pcFinderRepository.GetPCFinderCampuses());
            }
            else
            {
                var result = await _pcFinderRepository.GetPCFinderCampuses();
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<PCFinderDataModel> GetPCFinderPools(string key, string campusId, bool refresh = false)
        {
            if (refresh == false)
            {
                // campusId is both passed to GetData and captured by the delegate. Pools for
                // different campuses are told apart only by the key the caller builds.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _pcFinderRepository.GetPCFinderPools(campusId), campusId);
            }
            else
            {
                var result = await _pcFinderRepository.GetPCFinderPools(campusId);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<PCFinderDataModel> GetPCFinderPoolInfo(string key, string poolId, bool refresh = false)
        {
            if (refresh == false)
            {
                // Same pattern as the pools call, for one pool's details. poolId is captured for
                // the fetch and also passed as the argument.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _pcFinderRepository.GetPCFinderPoolInfo(poolId), poolId);
            }
            else
            {
                var result = await _pcFinderRepository.GetPCFinderPoolInfo(poolId);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<AnnouncementDataModel>> GetAnnouncements(string key, string userId, bool refresh = false)
        {
            if (refresh == false)
            {
                // No argument array is passed. userId reaches the repository only through the
                // closure, so any per-user separation of entries depends on the key.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _announcementRepository.GetAnnouncements(userId));
            }
            else
            {
                var result = await _announcementRepository.GetAnnouncements(userId);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<AnnouncementDataModel>> GetAnnouncementDetail(string key, string userId, string announceId, bool refresh = false)
        {
            if (refresh == false)
            {
                // Returns a list even for one announcement's detail, exactly as the repository
                // gives it. userId and announceId are captured, not passed as args.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _announcementRepository.GetAnnouncementDetail(userId, announceId));
            }
            else
            {
                var result = await _announcementRepository.GetAnnouncementDetail(userId, announceId);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<RecordingDataModel>> GetRecordings(string key, string courseId, string termCode, bool refresh = false)
        {
            if (refresh == false)
            {
                // Recordings depend on both courseId and termCode, neither of which enters the key
                // here.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _recordingRepository.GetRecordings(courseId, termCode));
            }
            else
            {
                var result = await _recordingRepository.GetRecordings(courseId, termCode);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<DirectoryListingDataModel>> GetDirectorySearch(string key, string searchCriteria, bool refresh = false)
        {
            // Goes to the repository on every call, with no GetData and no AddToCache whatever key
            // or refresh hold. Search results are therefore never stored by this class.
            var result = await _directoryRepository.GetDirectorySearch(searchCriteria);
            return result;
        }

        public async Task<List<AppPageDataModel>> GetAppPages(string key, bool onCampus, string username, bool refresh = false)
        {
            if (refresh == false)
            {
                // onCampus and username are both captured for the fetch but not added to key. A
                // caller switching between on- and off-campus needs a different key for each page
                // list.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _appPageRepository.GetAppPages(onCampus, username));
            }
            else
            {
                var result = await _appPageRepository.GetAppPages(onCampus, username);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<ItHelpDeskDataModel> GetItHelpDeskData(string key, bool refresh = false)
        {
            if (refresh == false)
            {
                // Parameterless fetch; a single caller key holds the help desk data.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _itHelpDeskRepository.GetItHelpDeskData());
            }
            else
            {
                var result = await _itHelpDeskRepository.GetItHelpDeskData();
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<NeedToWeeksDataModel>> GetLearningProgressItems(
            string key,
            string studid,
            string studentName,
            string cid,
            string termCode,
            string otc,
            bool refresh = false)
        {
            if (refresh == false)
            {
                // Five values go in as args[0] through args[4] in the order studid, studentName,
                // cid, termCode, otc, which is the order GetNeedToWeeks takes them. The array and
                // the lambda's indexes must change together.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _needToWeeksRepository.GetNeedToWeeks(args[0] as string, args[1] as string, args[2] as string, args[3] as string, args[4] as string), new object[] { studid, studentName, cid, termCode, otc });
            }
            else
            {
                var result = await _needToWeeksRepository.GetNeedToWeeks(studid, studentName, cid, termCode, otc);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<CampusSecurityDataModel> GetCampusSecurityData(string key, string devicePlatform, bool refresh = false)
        {
            if (refresh == false)
            {
                // devicePlatform is captured for the fetch but is not part of key unless the
                // caller puts it there.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _campusSecurityRepository.GetCampusSecurityData(devicePlatform));
            }
            else
            {
                var result = await _campusSecurityRepository.GetCampusSecurityData(devicePlatform);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<RoomBookingLocationDataModel>> GetRoomBookingLocations(string key, bool refresh = false)
        {
            if (refresh == false)
            {
                // Location list with no query arguments; refresh refetches it and rewrites key.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _roomBookingRepository.GetLocations());
            }
            else
            {
                var result = await _roomBookingRepository.GetLocations();
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        /// <summary>
        /// From here to CancelRoomBooking, every room booking method is a plain pass-through. There
        /// is no key and no cache read or write; each call awaits the repository and returns its
        /// result unchanged.
        /// </summary>
        public async Task<RoomBookingAdvSearchParamDataModel> GetAdvSearchParamaters(string categoryIds, bool incRestrictedRooms)
        {
            var result = await _roomBookingRepository.GetAdvSearchParamaters(categoryIds, incRestrictedRooms);
            return result;
        }

        public async Task<RoomBookingSettingsDataModel> GetRoomBookingSettings()
        {
            var result = await _roomBookingRepository.GetRoomBookingSettings();
            return result;
        }

        public async Task<List<RoomBookingRoomDataModel>> GetRoomBookingSearchResults(string locationIds, bool incRestrictedRooms)
        {
            var result = await _roomBookingRepository.GetRoomBookingSearchResults(locationIds, incRestrictedRooms);
            return result;
        }

        public async Task<List<RoomBookingRoomDataModel>> GetRoomBookingAdvSearchResults(
            string locationIds,
            bool incRestrictedRooms,
            string datetime,
            string duration,
            string room,
            bool roomIsRestricted)
        {
            var result = await _roomBookingRepository.GetRoomBookingAdvSearchResults(locationIds, incRestrictedRooms, datetime, duration, room, roomIsRestricted);
            return result;
        }

        public async Task<RoomBookingRoomDataModel> GetRoomBookingRoomData(string roomId, string datetime)
        {
            var result = await _roomBookingRepository.GetRoomBookingRoomData(roomId, datetime);
            return result;
        }

        public async Task<RoomBookingReserveResponseDataModel> MakeBooking(RoomBookingReserveDataModel payload)
        {
            // Writes through the repository and returns its response. No entry in the manager is
            // cleared or updated afterwards, so anything stored earlier by other getters stays as
            // it was.
            var result = await _roomBookingRepository.MakeBooking(payload);
            return result;
        }

        public async Task<List<RoomBookingReservationDataModel>> GetRoomBookingReservations(string email)
        {
            var result = await _roomBookingRepository.GetReservations(email);
            return result;
        }

        public async Task<RoomBookingCancellationDataModel> CancelRoomBooking(string bookingid)
        {
            // Cancellation also leaves the manager untouched, and bookingid is forwarded as is.
            var result = await _roomBookingRepository.CancelBooking(bookingid);
            return result;
        }

        public async Task<AboutDataModel> GetAboutData(string key, bool refresh = false)
        {
            if (refresh == false)
            {
                // Parameterless fetch, following the same two-path pattern as the other getters.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _aboutRepository.GetAboutData());
            }
            else
            {
                var result = await _aboutRepository.GetAboutData();
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<LinksDataModel>> GetUsefulAppsLinksData(string key, string platform, bool refresh = false)
        {
            if (refresh == false)
            {
                // platform is captured for the fetch but not added to key.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _linksRepository.GetUsefulAppsLinks(platform));
            }
            else
            {
                var result = await _linksRepository.GetUsefulAppsLinks(platform);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<AppPageModel>> GetCustomButtons(string key)
        {
            // Uses the GetData overload that takes only a key and no fetch delegate. The result
            // depends solely on what was stored under key earlier, such as by SetCustomButtons; no
            // repository is consulted.
            var result = await _cacheStorageManager.GetData<List<AppPageModel>>(key);
            return result;
        }

        public async Task<List<LocationDataModel>> GetAllCampuses(string key, bool refresh = false)
        {
            if (refresh == false)
            {
                // Fetches every campus with no filter; the caller's key identifies the stored
                // list.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _locationRepository.GetAllCampusesAsync());
            }
            else
            {
                var result = await _locationRepository.GetAllCampusesAsync();
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<LocationDataModel> GetLocation(string campusCode, string buildingCode, bool refresh = false)
        {
            // The only method that builds its own key, by joining the two codes with no separator.
            // For example, campusCode "C1" and buildingCode "B20" give "C1B20". A null code
            // concatenates as an empty string, so ("C1", null) gives "C1".
            var key = campusCode + buildingCode;

            if (refresh == false)
            {
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _locationRepository.GetLocationAsync(campusCode, buildingCode));
            }
            else
            {
                var result = await _locationRepository.GetLocationAsync(campusCode, buildingCode);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<LinksDataModel>> GetLinksByKeys(string key, string keys, bool refresh = false)
        {
            if (refresh == false)
            {
                // keys is the argument sent to the links repository; key is the cache key. The two
                // are independent, and keys is captured rather than passed in an argument array.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _linksRepository.GetLinksByKeys(keys));
            }
            else
            {
                var result = await _linksRepository.GetLinksByKeys(keys);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async void SetCustomButtons(string key, ObservableCollection<object> buttons)
        {
            // Stores the collection under key; this is the write side that GetCustomButtons reads
            // back.
            _cacheStorageManager.AddToCache(key, buttons);
        }

        public async Task<List<PushMessage>> GetPushInboxMessages(string key)
        {
            // The fetch delegate produces a new empty list, so if GetData calls it the caller gets
            // an empty inbox rather than anything from a repository. Real messages reach this key
            // only through PersistPushInboxMessage.
            var result = await _cacheStorageManager.GetData<List<PushMessage>>(key, 5, async (args) =>
            {
                var msglist = new List<PushMessage>();
                return msglist;
            });

            return result; 
        }

        public void PersistPushInboxMessage(string key, List<PushMessage> msglist)
        {
            // Hands the whole list to AddToCache under key, and nothing here appends to it. To add
            // one message, a caller reads the list via GetPushInboxMessages, adds to it and
            // persists the full list.
            _cacheStorageManager.AddToCache(key, msglist);
        }

        public async Task<LibraryPatronDataModel> GetPatronDetailsAsync(string key, string username, bool refresh = false)
        {
            if (refresh == false)
            {
                // username travels as args[0] on the default path and goes directly to the
                // repository on refresh.
                return await _cacheStorageManager.GetData(key, 5, async (args) => await _libraryPatronRepository.GetPatronDetailsAsync(args[0] as string), new object[] { username });
            }
            else
            {
                var result = await _libraryPatronRepository.GetPatronDetailsAsync(username);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<List<CalendarDataModel>> GetCalendarItems(string key, string userId, string startDate, string endDate, bool refresh = false)
        {
            if (refresh == false)
            {
                // Uses the same three-argument order as GetClassesInDateRange. The repository
                // output is mapped to List<CalendarDataModel> on both branches, so stored and
                // returned values share that type.
                return await _cacheStorageManager.GetData(key, 5, async (args) => { var data = await _calendarRepository.GetCalendarItems(args[0] as string, args[1] as string, args[2] as string); return Mapper.Map<List<CalendarDataModel>>(data); }, new object[] { userId, startDate, endDate });
            }
            else
            {
                var data = await _calendarRepository.GetCalendarItems(userId, startDate, endDate);
                var result = Mapper.Map<List<CalendarDataModel>>(data);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<BarcodeDataModel> GetBarcode(string key, string userId, bool refresh = false)
        {
            if (refresh == false)
            {
                // Maps the repository result to BarcodeDataModel on both paths, with userId
                // travelling as args[0].
                return await _cacheStorageManager.GetData(key, 5, async (args) => { var data = await _barcodeRepository.GetBarcode(args[0] as string); return Mapper.Map<BarcodeDataModel>(data); }, new object[] { userId });
            }
            else
            {
                var data = await _barcodeRepository.GetBarcode(userId);
                var result = Mapper.Map<BarcodeDataModel>(data);
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<ServiceStatusSummaryDataModel> GetServiceStatus(string key, bool refresh = false)
        {
            if (refresh == false)
            {
                // The summary query has no parameters, so the caller's key alone identifies the
                // entry.
                return await _cacheStorageManager.GetData(key, 5, async (args) => { return await _serviceStatusRepository.GetServiceStatus(); });
            }
            else
            {
                var result = await _serviceStatusRepository.GetServiceStatus();
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }

        public async Task<ServiceStatusDetailDataModel> GetServiceStatusDetail(string key, bool refresh = false)
        {
            if (refresh == false)
            {
                // Detail counterpart of GetServiceStatus; refresh refetches and rewrites key the
                // same way.
                return await _cacheStorageManager.GetData(key, 5, async (args) => { return await _serviceStatusRepository.GetServiceStatusDetail(); });
            }
            else
            {
                var result = await _serviceStatusRepository.GetServiceStatusDetail();
                _cacheStorageManager.AddToCache(key, result);
                return result;
            }
        }
    }
}
