// Stand-in for the university's API (not reachable here): the shape of data.json and the state the API keeps. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace FenraLix.Stubs.Api
{
    /// <summary>The contents of data.json. Dates are kept relative to today and materialised per request.</summary>
    public class ApiData
    {
        public List<UserData> Users { get; set; } = new List<UserData>();
        public List<TermData> Terms { get; set; } = new List<TermData>();
        public List<EnrolmentData> Enrolments { get; set; } = new List<EnrolmentData>();
        public List<ClassData> Classes { get; set; } = new List<ClassData>();
        public List<int> ClassWeeks { get; set; } = new List<int> { 0, 1 };
        public List<AssessmentData> Assessments { get; set; } = new List<AssessmentData>();
        public List<CalendarData> Calendar { get; set; } = new List<CalendarData>();
        public List<ContactData> CourseContacts { get; set; } = new List<ContactData>();
        public List<RecordingData> Recordings { get; set; } = new List<RecordingData>();
        public List<NeedToCourseData> NeedTo { get; set; } = new List<NeedToCourseData>();
        public List<NeedToTickData> NeedToCompleted { get; set; } = new List<NeedToTickData>();
        public List<PrintData> Print { get; set; } = new List<PrintData>();
        public List<LibraryData> Library { get; set; } = new List<LibraryData>();
        public JsonElement About { get; set; }
        public List<AnnouncementData> Announcements { get; set; } = new List<AnnouncementData>();
        public List<DirectoryEntryData> Directory { get; set; } = new List<DirectoryEntryData>();
        public JsonElement ItHelpDesk { get; set; }
        public CampusSecurityData CampusSecurity { get; set; } = new CampusSecurityData();
        public List<LocationData> Locations { get; set; } = new List<LocationData>();
        public PcFinderData PcFinder { get; set; } = new PcFinderData();
        public List<LinkData> Links { get; set; } = new List<LinkData>();
        public ServiceStatusData ServiceStatus { get; set; } = new ServiceStatusData();
        public RoomBookingData RoomBooking { get; set; } = new RoomBookingData();
        public List<VersionData> Versions { get; set; } = new List<VersionData>();
        public List<AppPageData> AppPages { get; set; } = new List<AppPageData>();

        /// <summary>
        /// Finds a user by user name, upn, the upn without its @domain, user id or mail, ignoring case.
        /// </summary>
        public UserData FindUser(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }

            var k = key.Trim();
            var local = k.Contains('@') ? k.Substring(0, k.IndexOf('@')) : k;
            return Users.FirstOrDefault(u => Eq(u.Username, k) || Eq(u.Upn, k) || Eq(u.UserId, k) || Eq(u.Mail, k))
                ?? Users.FirstOrDefault(u => Eq(u.Username, local));
        }

        public static bool Eq(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    public class UserData
    {
        public string Username { get; set; }
        public string Upn { get; set; }
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Mail { get; set; }
        public string Type { get; set; }
        public string UserId { get; set; }
        public string Cohort { get; set; }
        public bool CanEmulate { get; set; }
        public string CardId { get; set; }
        public bool IsStudent => string.Equals(Type, "STUDENT", StringComparison.OrdinalIgnoreCase);
    }

    public class TermData
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
    }

    public class EnrolmentData
    {
        public string User { get; set; }
        public string CourseId { get; set; }
        public string TermCode { get; set; }
        public string OfferTypeCode { get; set; }
        public string SubjectArea { get; set; }
        public string CatalogNumber { get; set; }
        public string CourseName { get; set; }
        public string ProgramCode { get; set; }
        public string ProgramName { get; set; }
        public string Grade { get; set; }
        public string MoodleEnvironment { get; set; }
        public string Bfs { get; set; }
        public bool HasOutline { get; set; }
        public bool HasEReadings { get; set; }
        public bool HasMce { get; set; }
        public bool HasMoodle { get; set; } = true;
    }

    public class ClassData
    {
        public string User { get; set; }
        public string CourseId { get; set; }
        public string ClassType { get; set; }
        public int Weekday { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Campus { get; set; }
        public string Room { get; set; }
    }

    public class AssessmentData
    {
        public string User { get; set; }
        public string CourseId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string IsExam { get; set; }
        public int? OpenOffset { get; set; }
        public int DueOffset { get; set; }
        public string DueTime { get; set; }
        public string ModuleId { get; set; }
        public string SubmissionStatus { get; set; }
        public string Grade { get; set; }
        public bool SubmissionOpen { get; set; }
        public int? GlobalExtensionOffset { get; set; }
        public int? IndividualExtensionOffset { get; set; }
    }

    public class CalendarData
    {
        public string User { get; set; }
        public string Title { get; set; }
        public int DayOffset { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public bool AllDay { get; set; }
        public string Type { get; set; }
    }

    public class ContactData
    {
        public string CourseId { get; set; }
        public string TermCode { get; set; }
        public string EmployeeName { get; set; }
        public string Position { get; set; }
        public string Email { get; set; }
        public string ClassNumber { get; set; }
        public string Type { get; set; }
        public List<PlaceData> Locations { get; set; } = new List<PlaceData>();
    }

    public class PlaceData
    {
        public string Phone { get; set; }
        public string RoomId { get; set; }
        public string Campus { get; set; }
    }

    public class DirectoryEntryData
    {
        public string LabelName { get; set; }
        public string Email { get; set; }
        public List<PlaceData> Locations { get; set; } = new List<PlaceData>();
        public List<PositionData> Positions { get; set; } = new List<PositionData>();
    }

    public class PositionData
    {
        public string PositionTitle { get; set; }
        public string OrgUnit2 { get; set; }
    }

    public class RecordingData
    {
        public string CourseId { get; set; }
        public string TermCode { get; set; }
        public string ClassNumber { get; set; }
        public string CampusCode { get; set; }
        public string SessionName { get; set; }
        public int DayOffset { get; set; }
        public string Time { get; set; }
        public string ClassType { get; set; }
        public string Staff { get; set; }
        public string Type { get; set; }
    }

    public class NeedToCourseData
    {
        public string CourseId { get; set; }
        public string TermCode { get; set; }
        public string OfferTypeCode { get; set; }
        public List<NeedToWeekData> Weeks { get; set; } = new List<NeedToWeekData>();
    }

    public class NeedToWeekData
    {
        public long Id { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public int WeekOffset { get; set; }
        public List<NeedToKnowData> Ntk { get; set; } = new List<NeedToKnowData>();
    }

    public class NeedToKnowData
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public List<NeedToDoData> Ntd { get; set; } = new List<NeedToDoData>();
    }

    public class NeedToDoData
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
    }

    public class NeedToTickData
    {
        public string UserId { get; set; }
        public string Kind { get; set; }
        public long ItemId { get; set; }
        public int DayOffset { get; set; }
    }

    public class PrintData
    {
        public string User { get; set; }
        public List<PrintLine> Allowances { get; set; } = new List<PrintLine>();
        public List<PrintLine> Usage { get; set; } = new List<PrintLine>();
    }

    public class PrintLine
    {
        public string Desc { get; set; }
        public int DayOffset { get; set; }
        public decimal Amount { get; set; }
    }

    public class LibraryData
    {
        public string User { get; set; }
        public string PatronId { get; set; }
        public string PatronGroupId { get; set; }
        public int ExpiryOffset { get; set; }
        public List<LoanData> Loans { get; set; } = new List<LoanData>();
        public List<RequestData> Requests { get; set; } = new List<RequestData>();
        public List<FeeData> Fees { get; set; } = new List<FeeData>();
    }

    public class LoanData
    {
        public string Title { get; set; }
        public int DueOffset { get; set; }
    }

    public class RequestData
    {
        public string Title { get; set; }
        public string Location { get; set; }
        public bool Available { get; set; }
    }

    public class FeeData
    {
        public string Title { get; set; }
        public string Amount { get; set; }
        public decimal Balance { get; set; }
        public int DayOffset { get; set; }
    }

    public class AnnouncementData
    {
        public string AnnounceId { get; set; }
        public string Heading { get; set; }
        public string Subheading { get; set; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public bool IsPriority { get; set; }
        public string Priority { get; set; }
        public List<string> Cohorts { get; set; }
        public string Html { get; set; }
    }

    public class CampusSecurityData
    {
        public string SafeZoneText { get; set; }
        public Dictionary<string, string> SafeZoneUrls { get; set; } = new Dictionary<string, string>();
        public string UniSafeEscortText { get; set; }
        public string UniSafeEscortUrl { get; set; }
        public JsonElement Locations { get; set; }
    }

    public class LocationData
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string CampusCode { get; set; }
        public string Type { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool HasAccessMap { get; set; }
        public string FloorPlanUrl { get; set; }
    }

    public class PcFinderData
    {
        public List<PcCampusData> Campuses { get; set; } = new List<PcCampusData>();
        public List<PcPoolData> Pools { get; set; } = new List<PcPoolData>();
    }

    public class PcCampusData
    {
        public string Code { get; set; }
        public string Title { get; set; }
    }

    public class PcPoolData
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Campus { get; set; }
        public string Status { get; set; }
        public string Access { get; set; }
        public int Total { get; set; }
        public int InUse { get; set; }
        public string Lat { get; set; }
        public string Long { get; set; }
        public JsonElement Info { get; set; }
    }

    public class LinkData
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public string Url { get; set; }
        public List<string> Platforms { get; set; } = new List<string>();
    }

    public class ServiceStatusData
    {
        public string ServiceStatusUrl { get; set; }
        public string ServiceStatusPublicPage { get; set; }
        public List<SystemStatusData> Systems { get; set; } = new List<SystemStatusData>();
    }

    public class SystemStatusData
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public int IncidentLevel { get; set; }
    }

    public class RoomBookingData
    {
        public JsonElement Settings { get; set; }
        public bool ShowLibCal { get; set; }
        public string OpenFrom { get; set; } = "08:00";
        public string OpenTo { get; set; } = "20:00";
        public List<RoomLocationData> Locations { get; set; } = new List<RoomLocationData>();
        public List<RoomData> Rooms { get; set; } = new List<RoomData>();
        public List<BookingSeedData> Bookings { get; set; } = new List<BookingSeedData>();

        public int DaysAhead => Settings.ValueKind == JsonValueKind.Object && Settings.TryGetProperty("NumberDaysInFutureAllowed", out var d) && d.GetInt32() > 0 ? d.GetInt32() : 7;

        public int MaxMinutes => Settings.ValueKind == JsonValueKind.Object && Settings.TryGetProperty("Default_MaxBookingMinutes", out var m) && m.GetInt32() > 0 ? m.GetInt32() : 240;
    }

    public class RoomLocationData
    {
        public string CampusCode { get; set; }
        public string CampusName { get; set; }
        public string LocationIds { get; set; }
        public string CategoryIds { get; set; }
    }

    public class RoomData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public int Capacity { get; set; }
        public bool IsAccessible { get; set; }
        public string FormId { get; set; }
        public bool IsRestricted { get; set; }
        public string RestrictedRoomUrl { get; set; }
        public string LocationId { get; set; }
        public string CategoryId { get; set; }
    }

    public class BookingSeedData
    {
        public string Id { get; set; }
        public string RoomId { get; set; }
        public int DayOffset { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Email { get; set; }
        public string FName { get; set; }
        public string LName { get; set; }
    }

    public class VersionData
    {
        public string DeviceType { get; set; }
        public string VersionNumber { get; set; }
        public string Allowed { get; set; }
        public string Hash { get; set; }
    }

    public class AppPageData
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public string GroupName { get; set; }
        public string PushPageModel { get; set; }
        public int Order { get; set; }
        public bool OnCampusOnly { get; set; }
        public string ShortTitle { get; set; }
        public bool CustomizableBtn { get; set; }
        public string DirectUrl { get; set; }
        public bool EmulatorsOnly { get; set; }
    }

    /// <summary>A stored room booking.</summary>
    public class Booking
    {
        public string Id { get; set; }
        public string RoomId { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    /// <summary>A stored need-to tick: a user's completion of one need-to-know ("ntk") or need-to-do ("ntd") item.</summary>
    public class NeedToTick
    {
        public string UserId { get; set; }
        public string Kind { get; set; }
        public long ItemId { get; set; }
        public bool IsComplete { get; set; }
        public DateTime? CompletedDate { get; set; }
    }

    /// <summary>
    /// What one run of the API holds: the loaded data plus what callers changed (bookings, need-to ticks,
    /// biometric state, emulations, push registrations, device info). Tests read it; lock on it to write.
    /// </summary>
    public class ApiState
    {
        public ApiState(ApiData data)
        {
            Data = data;
            var today = Today;
            foreach (var b in data.RoomBooking.Bookings)
            {
                var day = today.AddDays(b.DayOffset);
                Bookings.Add(new Booking
                {
                    Id = b.Id, RoomId = b.RoomId, From = At(day, b.From), To = At(day, b.To),
                    Email = b.Email, FirstName = b.FName, LastName = b.LName
                });
            }

            foreach (var t in data.NeedToCompleted)
            {
                var tick = new NeedToTick { UserId = t.UserId, Kind = t.Kind.ToLowerInvariant(), ItemId = t.ItemId, IsComplete = true, CompletedDate = today.AddDays(t.DayOffset) };
                NeedToTicks[TickKey(tick.UserId, tick.Kind, tick.ItemId)] = tick;
            }
        }

        public ApiData Data { get; }

        /// <summary>The clock the API reads (local time); a test may replace it.</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.Now;

        public DateTime Now => DateTime.SpecifyKind(Clock(), DateTimeKind.Unspecified);

        public DateTime Today => Now.Date;

        public List<Booking> Bookings { get; } = new List<Booking>();

        public int NextBookingNumber { get; set; } = 1001;

        /// <summary>Need-to ticks keyed "userId|kind|itemId".</summary>
        public Dictionary<string, NeedToTick> NeedToTicks { get; } = new Dictionary<string, NeedToTick>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Tokens issued (iat) before this moment are refused with 401, as after a revocation; a test may set it.</summary>
        public DateTimeOffset? TokensValidAfter { get; set; }

        /// <summary>Biometric state ("on"/"off") by user name.</summary>
        public Dictionary<string, string> Biometrics { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Emulated student's user name by staff user name.</summary>
        public Dictionary<string, string> Emulations { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Push channel registrations (user/register bodies) by user name.</summary>
        public Dictionary<string, JsonElement> Registrations { get; } = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Device info (user/deviceinfo bodies) by user name.</summary>
        public Dictionary<string, JsonElement> DeviceInfos { get; } = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);

        public static string TickKey(string userId, string kind, long itemId) => $"{userId}|{kind}|{itemId}";

        public NeedToTick Tick(string userId, string kind, long itemId) =>
            NeedToTicks.TryGetValue(TickKey(userId, kind, itemId), out var t) ? t : null;

        public static DateTime At(DateTime day, string hhmm) =>
            day.Date + (string.IsNullOrEmpty(hhmm) ? TimeSpan.Zero : TimeSpan.Parse(hhmm, System.Globalization.CultureInfo.InvariantCulture));

        public static DateTime MondayOf(DateTime d) => d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7));

        public static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        /// <summary>
        /// Loads a fresh copy of the data: from <paramref name="path"/>, else data.json beside the assembly,
        /// else the copy embedded in the assembly.
        /// </summary>
        public static ApiState Load(string path = null)
        {
            string json;
            var besideAssembly = Path.Combine(Path.GetDirectoryName(typeof(ApiState).Assembly.Location) ?? AppContext.BaseDirectory, "data.json");
            if (!string.IsNullOrEmpty(path))
            {
                json = File.ReadAllText(path);
            }
            else if (File.Exists(besideAssembly))
            {
                json = File.ReadAllText(besideAssembly);
            }
            else
            {
                using var stream = typeof(ApiState).Assembly.GetManifestResourceStream("FenraLix.Stubs.Api.data.json");
                using var reader = new StreamReader(stream);
                json = reader.ReadToEnd();
            }

            return new ApiState(JsonSerializer.Deserialize<ApiData>(json, ReadOptions));
        }
    }
}
