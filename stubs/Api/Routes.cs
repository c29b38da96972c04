// Stand-in for the university's API and Microsoft Graph /me (not reachable here): the routes the app calls. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace FenraLix.Stubs.Api
{
    /// <summary>The signed-in caller and the user whose data is answered (the emulated student while emulating).</summary>
    internal sealed class Who
    {
        public UserData Caller;
        public UserData User;
        public bool Emulating;
        public HttpContext Http;
    }

    /// <summary>The API refuses a request: answered with this status and an Error header.</summary>
    internal sealed class Refusal : Exception
    {
        public Refusal(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; }
    }

    internal static class Routes
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static readonly JsonSerializerOptions Out = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null, DictionaryKeyPolicy = null, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static void Map(WebApplication app, ApiState st)
        {
            var d = st.Data;
            var api = app.MapGroup("/smav4");

            // --- Microsoft Graph ---
            app.MapGet("/v1.0/me", R(st, (w, b) => J(new
            {
                id = w.Caller.UserId, userPrincipalName = w.Caller.Upn, displayName = w.Caller.DisplayName,
                givenName = w.Caller.GivenName, surname = w.Caller.Surname, mail = w.Caller.Mail
            })));

            // --- the campus access-map PDFs that location/type/campus points at (no sign-in, as the app fetches them) ---
            app.MapGet("/files/maps/{file}", (string file) =>
            {
                var code = file.EndsWith("-access.pdf", StringComparison.OrdinalIgnoreCase) ? file.Substring(0, file.Length - "-access.pdf".Length) : null;
                var campus = d.Locations.FirstOrDefault(l => l.HasAccessMap && ApiData.Eq(l.Code, code));
                return campus == null
                    ? Results.NotFound()
                    : Results.File(TinyPdf($"Access map: {campus.Name} campus"), "application/pdf", file);
            });

            // 1 about
            api.MapGet("/mobile/about", R(st, (w, b) => J(d.About)));

            // 2, 3 announcements
            api.MapGet("/announcement/{studentid}", (HttpContext c, string studentid) => H(c, st, (w, b) =>
                J(Announcements(st, Own(st, w, studentid)).Select(a => AnnouncementJson(st, a)))));
            api.MapGet("/announcement/{studentid}/{announceid}", (HttpContext c, string studentid, string announceid) => H(c, st, (w, b) =>
                J(Announcements(st, Own(st, w, studentid)).Where(a => ApiData.Eq(a.AnnounceId, announceid)).Select(a => AnnouncementJson(st, a)))));

            // 4 app pages (More menu, home buttons)
            api.MapGet("/apppage/pages/{oncampus}", (HttpContext c, string oncampus, string username) => H(c, st, (w, b) =>
            {
                if (!string.IsNullOrEmpty(username))
                {
                    Own(st, w, username);
                }

                var onCampus = !bool.TryParse(oncampus, out var v) || v;
                return J(d.AppPages
                    .Where(p => onCampus || !p.OnCampusOnly)
                    .Where(p => !p.EmulatorsOnly || w.Caller.CanEmulate)
                    .OrderBy(p => p.Order)
                    .Select(p => new
                    {
                        p.Id, p.Title, p.Icon, p.GroupName, p.PushPageModel, p.Order, p.OnCampusOnly, p.ShortTitle, p.CustomizableBtn, p.DirectUrl
                    }));
            }));

            // 5, 6 versions
            api.MapGet("/version/{devicetype}/{version}", (HttpContext c, string devicetype, string version) => H(c, st, (w, b) =>
            {
                var known = d.Versions.FirstOrDefault(v => ApiData.Eq(v.DeviceType, devicetype) && ApiData.Eq(v.VersionNumber, version));
                if (known != null)
                {
                    return J(VersionJson(known));
                }

                // An unlisted version is allowed when it is not older than the oldest allowed one.
                var allowed = d.Versions.Where(v => ApiData.Eq(v.DeviceType, devicetype) && v.Allowed == "Y")
                    .Select(v => Version.TryParse(v.VersionNumber, out var x) ? x : null).Where(x => x != null).ToList();
                var ok = Version.TryParse(version, out var asked) && allowed.Count > 0 && asked >= allowed.Min();
                return J(new { hash = "", versionnumber = version, allowed = ok ? "Y" : "N", devicetype });
            }));
            api.MapGet("/version/{devicetype}", (HttpContext c, string devicetype) => H(c, st, (w, b) =>
                J(d.Versions.Where(v => ApiData.Eq(v.DeviceType, devicetype)).Select(VersionJson))));

            // 7, 8 assessments
            api.MapGet("/assessments/next/{studentid}", (HttpContext c, string studentid) => H(c, st, (w, b) =>
                J(Assessments(st, Own(st, w, studentid)).Where(a => a.Deadline >= st.Now).OrderBy(a => a.Due).Select(a => a.Json))));
            api.MapGet("/assessments/previous/{studentid}", (HttpContext c, string studentid) => H(c, st, (w, b) =>
                J(Assessments(st, Own(st, w, studentid)).Where(a => a.Deadline < st.Now).OrderByDescending(a => a.Due).Select(a => a.Json))));

            // 9 barcode
            api.MapGet("/barcode/{studentid}", (HttpContext c, string studentid) => H(c, st, (w, b) =>
                J(new { StudentCardId = Own(st, w, studentid).CardId })));

            // 10 biometrics
            api.MapPost("/biometrics/{state}/{username}", (HttpContext c, string state, string username) => H(c, st, (w, b) =>
            {
                var user = Own(st, w, username);
                var s = (state ?? "").ToLowerInvariant();
                if (s != "on" && s != "off")
                {
                    throw new Refusal(400, $"Unknown biometric state {state}");
                }

                st.Biometrics[user.Username] = s;
                return J(new { Username = user.Username, State = s, Ok = true });
            }));

            // 11 calendar (api-version 1.1)
            api.MapGet("/calendar/{studentid}/{startdate}/{enddate}", (HttpContext c, string studentid, string startdate, string enddate) => H(c, st, (w, b) =>
            {
                var user = Own(st, w, studentid);
                var from = Day(startdate);
                var to = Day(enddate).AddDays(1);
                var items = new List<(DateTime start, DateTime end, bool allDay, string title, string type)>();
                items.AddRange(Classes(st, user).Select(x => (x.Start, x.End, false, $"{x.Enrolment.SubjectArea} {x.Enrolment.CatalogNumber} {x.Class.ClassType}", "CLASS")));
                items.AddRange(Assessments(st, user).Select(a => (a.Due, a.Due, false, a.Data.Name, a.Data.IsExam == "1" ? "EXAM" : "ASSESSMENT")));
                items.AddRange(d.Calendar.Where(e => ApiData.Eq(e.User, user.Username)).Select(e =>
                {
                    var day = st.Today.AddDays(e.DayOffset);
                    return e.AllDay ? (day, day.AddDays(1).AddSeconds(-1), true, e.Title, e.Type) : (ApiState.At(day, e.Start), ApiState.At(day, e.End), false, e.Title, e.Type);
                }));
                return J(items.Where(i => i.start < to && i.end >= from).OrderBy(i => i.start)
                    .Select(i => new { StartTime = i.start, EndTime = i.end, AllDay = i.allDay, Title = i.title, Type = i.type }));
            }));

            // 12 campus security
            api.MapGet("/campussecurity/{deviceplatform}", (HttpContext c, string deviceplatform) => H(c, st, (w, b) =>
            {
                var cs = d.CampusSecurity;
                var url = cs.SafeZoneUrls.FirstOrDefault(u => ApiData.Eq(u.Key, deviceplatform)).Value ?? cs.SafeZoneUrls.Values.FirstOrDefault();
                return J(new { cs.SafeZoneText, SafeZoneUrl = url, cs.UniSafeEscortText, cs.UniSafeEscortUrl, cs.Locations });
            }));

            // 13, 14 classes
            api.MapGet("/classes/next/{studentid}", (HttpContext c, string studentid) => H(c, st, (w, b) =>
                J(Classes(st, Own(st, w, studentid)).Where(x => x.End > st.Now && x.Start < st.Today.AddDays(14)).OrderBy(x => x.Start).Take(10).Select(ClassJson))));
            api.MapGet("/classes/{studentid}/{startdate}/{enddate}", (HttpContext c, string studentid, string startdate, string enddate) => H(c, st, (w, b) =>
            {
                var user = Own(st, w, studentid);
                var from = Day(startdate);
                var to = Day(enddate);
                return J(Classes(st, user).Where(x => x.Start.Date >= from && x.Start.Date <= to).OrderBy(x => x.Start).Select(ClassJson));
            }));

            // 15, 16, 17 courses and contacts
            api.MapGet("/courses/current/{studentid}", (HttpContext c, string studentid) => H(c, st, (w, b) =>
                J(Enrolments(st, Own(st, w, studentid)).Where(e => e.Start <= st.Today && st.Today <= e.End).Select(CourseJson))));
            api.MapGet("/courses/previous/{studentid}", (HttpContext c, string studentid) => H(c, st, (w, b) =>
                J(Enrolments(st, Own(st, w, studentid)).Where(e => e.End < st.Today).OrderByDescending(e => e.Start).Select(CourseJson))));
            api.MapGet("/courses/contacts/{courseid}/{termcode}/{offertypecode}/{studentid}",
                (HttpContext c, string courseid, string termcode, string offertypecode, string studentid) => H(c, st, (w, b) =>
                {
                    var user = Own(st, w, studentid);
                    if (!Enrolments(st, user).Any(e => ApiData.Eq(e.Data.CourseId, courseid) && ApiData.Eq(e.Data.TermCode, termcode) && ApiData.Eq(e.Data.OfferTypeCode, offertypecode)))
                    {
                        throw new Refusal(403, $"Not enrolled in course {courseid} for term {termcode}");
                    }

                    return J(d.CourseContacts.Where(x => ApiData.Eq(x.CourseId, courseid) && ApiData.Eq(x.TermCode, termcode))
                        .Select(x => new { x.EmployeeName, x.Position, x.Email, x.ClassNumber, x.Type, x.Locations }));
                }));

            // 36 recordings
            api.MapGet("/courses/recordings/{courseid}/{termcode}", (HttpContext c, string courseid, string termcode) => H(c, st, (w, b) =>
            {
                if (w.User.IsStudent && !Enrolments(st, w.User).Any(e => ApiData.Eq(e.Data.CourseId, courseid) && ApiData.Eq(e.Data.TermCode, termcode)))
                {
                    throw new Refusal(403, $"Not enrolled in course {courseid} for term {termcode}");
                }

                return J(d.Recordings.Where(r => ApiData.Eq(r.CourseId, courseid) && ApiData.Eq(r.TermCode, termcode))
                    .Select(r => (r, start: ApiState.At(st.Today.AddDays(r.DayOffset), r.Time)))
                    .Where(x => x.start <= st.Now)
                    .OrderByDescending(x => x.start)
                    .Select(x => new
                    {
                        classnumber = x.r.ClassNumber, campuscode = x.r.CampusCode, sessionname = x.r.SessionName, starttime = x.start,
                        classtype = x.r.ClassType, staff = x.r.Staff, type = x.r.Type,
                        panoptoSessionViewUrl = $"https://video.uni.example/viewer?course={x.r.CourseId}&session={x.start:yyyyMMddHHmm}"
                    }));
            }));

            // 18 staff directory
            api.MapGet("/directory/search/{searchcriteria}", (HttpContext c, string searchcriteria) => H(c, st, (w, b) =>
            {
                var words = (searchcriteria ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Sum(x => x.Length) < 2)
                {
                    throw new Refusal(400, "Please enter at least 2 characters to search");
                }

                return J(d.Directory.Where(e =>
                {
                    var text = string.Join(" ", new[] { e.LabelName, e.Email }.Concat(e.Positions.SelectMany(p => new[] { p.PositionTitle, p.OrgUnit2 })));
                    return words.All(x => text.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0);
                }));
            }));

            // 19 emulate
            api.MapPost("/emulate/emulateuser", R(st, (w, b) =>
            {
                if (!w.Caller.CanEmulate)
                {
                    throw new Refusal(403, "You do not have emulate access.");
                }

                var sid = Str(b, "sid");
                if (!string.IsNullOrEmpty(sid) && d.FindUser(sid) != w.Caller)
                {
                    throw new Refusal(403, "The emulating user does not match the signed-in user.");
                }

                var student = d.FindUser(Str(b, "sidToEmulate"));
                if (student == null || !student.IsStudent)
                {
                    return J(new { EmulateStudentUsername = (string)null, ErrorMessage = $"Student {Str(b, "sidToEmulate")} is not available to emulate.", EmulateStudentId = (string)null, StudentCohortFlag = (string)null });
                }

                st.Emulations[w.Caller.Username] = student.Username;
                return J(new { EmulateStudentUsername = student.Username, ErrorMessage = (string)null, EmulateStudentId = student.UserId, StudentCohortFlag = student.Cohort });
            }, readBody: true));

            // 20 IT help desk
            api.MapGet("/ithelpdesk", R(st, (w, b) => J(d.ItHelpDesk)));

            // 21 library
            api.MapGet("/library/patron/{username}", (HttpContext c, string username) => H(c, st, (w, b) =>
            {
                var user = Own(st, w, username);
                var lib = d.Library.FirstOrDefault(l => ApiData.Eq(l.User, user.Username)) ?? throw new Refusal(404, $"No library record for {username}");
                return J(new
                {
                    lib.PatronId, user.DisplayName, lib.PatronGroupId, ExpiryDate = DateText(st.Today.AddDays(lib.ExpiryOffset)),
                    Loans = new { LoanItems = lib.Loans.Select(x => new { x.Title, DueDate = DateText(st.Today.AddDays(x.DueOffset)) }) },
                    Requests = new { RequestItems = lib.Requests.Select(x => new { x.Title, x.Location, x.Available }) },
                    Fees = new { FeesItems = lib.Fees.Select(x => new { x.Amount, x.Balance, x.Title, DateApplied = DateText(st.Today.AddDays(x.DayOffset)) }) }
                });
            }));

            // 22, 23 links
            api.MapGet("/links/useful/{platform}", (HttpContext c, string platform) => H(c, st, (w, b) =>
                J(d.Links.Where(l => l.Platforms.Count == 0 || l.Platforms.Any(p => ApiData.Eq(p, platform))).Select(LinkJson))));
            api.MapGet("/links/{keys}", (HttpContext c, string keys) => H(c, st, (w, b) =>
            {
                var wanted = keys.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                return J(d.Links.Where(l => wanted.Any(k => ApiData.Eq(k, l.Key))).Select(LinkJson));
            }));

            // 24, 25 locations
            api.MapGet("/location/type/campus", R(st, (w, b) =>
                J(d.Locations.Where(l => ApiData.Eq(l.Type, "campus")).Select(l => LocationJson(w.Http, l)))));
            api.MapGet("/location/{campus}/{building}", (HttpContext c, string campus, string building) => H(c, st, (w, b) =>
            {
                // A place the API does not know is answered with no content; the app shows "no location available".
                var camp = d.Locations.FirstOrDefault(l => ApiData.Eq(l.Type, "campus") && (ApiData.Eq(l.Code, campus) || ApiData.Eq(l.Name, campus)));
                var place = d.Locations.FirstOrDefault(l => ApiData.Eq(l.Type, "building") && ApiData.Eq(l.CampusCode, camp?.Code) && ApiData.Eq(l.Code, building));
                return place == null ? Results.NoContent() : J(LocationJson(w.Http, place));
            }));

            // 26-29 need-to
            api.MapGet("/needto/counts/{studId}", (HttpContext c, string studId) => H(c, st, (w, b) =>
            {
                var user = Own(st, w, studId);
                return J(Enrolments(st, user).Where(e => e.Start <= st.Today && st.Today <= e.End)
                    .Select(e => (e, n: NeedToOf(d, e.Data.CourseId, e.Data.TermCode))).Where(x => x.n != null)
                    .Select(x =>
                    {
                        var ntk = x.n.Weeks.SelectMany(k => k.Ntk).ToList();
                        var ntd = ntk.SelectMany(k => k.Ntd).ToList();
                        return new
                        {
                            x.e.Data.SubjectArea, x.e.Data.CatalogNumber, x.e.Data.CourseId, x.e.Data.TermCode, x.e.Data.OfferTypeCode, StudentId = user.UserId,
                            PercentageCompletedNTKs = Percent(ntk.Count(k => st.Tick(user.UserId, "ntk", k.Id)?.IsComplete == true), ntk.Count),
                            PercentageCompletedNTDs = Percent(ntd.Count(k => st.Tick(user.UserId, "ntd", k.Id)?.IsComplete == true), ntd.Count)
                        };
                    }));
            }));
            api.MapPost("/needto/weeks", R(st, (w, b) =>
            {
                var user = Own(st, w, Str(b, "studId"));
                var studentName = Str(b, "studentName");
                if (!string.IsNullOrEmpty(studentName) && d.FindUser(studentName) != user)
                {
                    throw new Refusal(403, "The student name does not match the student id.");
                }

                var cid = Str(b, "cid");
                var term = Str(b, "termCode");
                if (!Enrolments(st, user).Any(e => ApiData.Eq(e.Data.CourseId, cid) && ApiData.Eq(e.Data.TermCode, term)))
                {
                    throw new Refusal(403, $"Not enrolled in course {cid} for term {term}");
                }

                var course = NeedToOf(d, cid, term);
                var otc = Str(b, "otc");
                if (course == null || (!string.IsNullOrEmpty(otc) && !ApiData.Eq(otc, course.OfferTypeCode)))
                {
                    return J(Array.Empty<object>());
                }

                var monday = ApiState.MondayOf(st.Today);
                return J(course.Weeks.OrderBy(x => x.Index).Select(wk => new
                {
                    wk.Name, wk.Id, course.CourseId, course.TermCode, course.OfferTypeCode, wk.Index,
                    StartDate = monday.AddDays(7 * wk.WeekOffset).ToString("d/MM/yyyy h:mm:ss tt", Inv),
                    EndDate = monday.AddDays(7 * wk.WeekOffset + 7).AddSeconds(-1).ToString("d/MM/yyyy h:mm:ss tt", Inv),
                    NeedToKnowList = wk.Ntk.Select((k, i) => new
                    {
                        k.Id, k.Title, k.Description, WeekId = wk.Id, Student = StudentTick(st, user, "ntk", k.Id), ActiveFlag = true, Index = i + 1,
                        NeedToDoList = k.Ntd.Select(t => new
                        {
                            id = t.Id, title = t.Title, description = t.Description, category = t.Category, needToKnowId = k.Id,
                            student = StudentTick(st, user, "ntd", t.Id), activeFlag = true
                        })
                    })
                }));
            }, readBody: true));
            foreach (var kind in new[] { "ntd", "ntk" })
            {
                api.MapPut("/needto/update/" + kind, R(st, (w, b) =>
                {
                    var user = Own(st, w, Str(b, "studId"));
                    var studentName = Str(b, "studentName");
                    if (!string.IsNullOrEmpty(studentName) && d.FindUser(studentName) != user)
                    {
                        throw new Refusal(403, "The student name does not match the student id.");
                    }

                    if (!long.TryParse(Str(b, "itemId"), out var itemId))
                    {
                        throw new Refusal(400, "An item id is required.");
                    }

                    var courses = Enrolments(st, user).Select(e => NeedToOf(d, e.Data.CourseId, e.Data.TermCode)).Where(n => n != null);
                    var ntks = courses.SelectMany(n => n.Weeks).SelectMany(x => x.Ntk).ToList();
                    var found = kind == "ntk" ? ntks.Any(k => k.Id == itemId) : ntks.SelectMany(k => k.Ntd).Any(t => t.Id == itemId);
                    if (!found)
                    {
                        throw new Refusal(404, $"No {kind} item {itemId} for this student.");
                    }

                    var complete = b.TryGetProperty("isComplete", out var ic) && (ic.ValueKind == JsonValueKind.True || (ic.ValueKind == JsonValueKind.String && ApiData.Eq(ic.GetString(), "true")));
                    st.NeedToTicks[ApiState.TickKey(user.UserId, kind, itemId)] = new NeedToTick
                    {
                        UserId = user.UserId, Kind = kind, ItemId = itemId, IsComplete = complete, CompletedDate = complete ? st.Now : (DateTime?)null
                    };
                    return J(true);
                }, readBody: true));
            }

            // 30-32 PC finder
            api.MapGet("/pcfinder/campus", R(st, (w, b) =>
                J(new { campus = d.PcFinder.Campuses.Select(x => new { code = x.Code, title = x.Title }) })));
            api.MapGet("/pcfinder/campus/{campusid}", (HttpContext c, string campusid) => H(c, st, (w, b) =>
            {
                if (!d.PcFinder.Campuses.Any(x => ApiData.Eq(x.Code, campusid)))
                {
                    throw new Refusal(404, $"Unknown campus {campusid}");
                }

                return J(new { pool = d.PcFinder.Pools.Where(p => ApiData.Eq(p.Campus, campusid)).Select(PoolJson) });
            }));
            api.MapGet("/pcfinder/pool/{poolId}", (HttpContext c, string poolId) => H(c, st, (w, b) =>
            {
                var pool = d.PcFinder.Pools.FirstOrDefault(p => ApiData.Eq(p.Name, poolId)) ?? throw new Refusal(404, $"Unknown pool {poolId}");
                return J(new { pool = new[] { PoolJson(pool) }, poolinfo = pool.Info.ValueKind == JsonValueKind.Undefined ? (object)null : pool.Info });
            }));

            // 33-35 print
            api.MapGet("/print/summary/{studentusername}", (HttpContext c, string studentusername) => H(c, st, (w, b) =>
            {
                var p = PrintOf(st, w, studentusername);
                var quota = p.Allowances.Sum(x => x.Amount);
                var usage = p.Usage.Sum(x => x.Amount);
                return J(new { quota, balance = quota - usage, usage, allowancelist = AllowanceJson(st, p), usagelist = UsageJson(st, p) });
            }));
            api.MapGet("/print/usage/{studentusername}", (HttpContext c, string studentusername) => H(c, st, (w, b) => J(UsageJson(st, PrintOf(st, w, studentusername)))));
            api.MapGet("/print/allowance/{studentusername}", (HttpContext c, string studentusername) => H(c, st, (w, b) => J(AllowanceJson(st, PrintOf(st, w, studentusername)))));

            // 37-46 room booking
            var rb = d.RoomBooking;
            api.MapGet("/roombooking/locations", R(st, (w, b) =>
                J(rb.Locations.Select(l => new { campuscode = l.CampusCode, campusname = l.CampusName, locationids = l.LocationIds, categoryids = l.CategoryIds }))));
            api.MapGet("/roombooking/settings", R(st, (w, b) => J(rb.Settings)));
            api.MapGet("/roombooking/libcalswitch", R(st, (w, b) => J(new { showlibcalflag = rb.ShowLibCal })));
            api.MapGet("/roombooking/searchparams/{categoryids}/{increstrictedrooms}", (HttpContext c, string categoryids, string increstrictedrooms) => H(c, st, (w, b) =>
            {
                var cats = Ids(categoryids);
                var durations = Enumerable.Range(1, rb.MaxMinutes / 30).Select(i => i * 30)
                    .Select(m => new { minutes = m, text = m < 60 ? $"{m} minutes" : m % 60 == 0 ? $"{m / 60} hour{(m == 60 ? "" : "s")}" : $"{m / 60.0:0.#} hours" });
                return J(new
                {
                    allowedsearchdurations = durations, minsearchdate = st.Today, maxsearchdate = st.Today.AddDays(rb.DaysAhead),
                    allowedsearchrooms = rb.Rooms.Where(r => cats.Contains(r.CategoryId) && (Flag(increstrictedrooms) || !r.IsRestricted))
                        .Select(r => RoomJson(st, r, null, null))
                });
            }));
            api.MapGet("/roombooking/locations/{locationids}/rooms/{increstrictedrooms}",
                (HttpContext c, string locationids, string increstrictedrooms, string datetime, string duration) => H(c, st, (w, b) =>
                {
                    var locs = Ids(locationids);
                    var rooms = rb.Rooms.Where(r => locs.Contains(r.LocationId) && (Flag(increstrictedrooms) || !r.IsRestricted));
                    if (string.IsNullOrEmpty(datetime))
                    {
                        return J(rooms.Select(r => RoomJson(st, r, null, NextText(st, NextFree(st, r, st.Now, 30)))));
                    }

                    var at = BookingTime(datetime);
                    var minutes = Minutes(duration);
                    return J(rooms.Where(r => FreeFor(st, r, at, minutes)).Select(r => RoomJson(st, r, null, NextText(st, at))));
                }));
            api.MapGet("/roombooking/rooms/{roomid}/nextavail", (HttpContext c, string roomid, string isrestricted, string datetime, string duration) => H(c, st, (w, b) =>
            {
                var room = Room(rb, roomid);
                var next = NextFree(st, room, string.IsNullOrEmpty(datetime) ? st.Now : BookingTime(datetime), Minutes(duration));
                return J(next == null ? Array.Empty<object>() : new object[] { RoomJson(st, room, null, NextText(st, next)) });
            }));
            api.MapGet("/roombooking/rooms/{roomid}", (HttpContext c, string roomid, string datetime) => H(c, st, (w, b) =>
            {
                var room = Room(rb, roomid);
                var day = string.IsNullOrEmpty(datetime) ? st.Today : BookingTime(datetime).Date;
                var slots = Slots(rb, day).Select(s => new { slotcellid = $"{room.Id}-{s:yyyyMMddHHmm}", cellstartdatetime = s, isavailable = SlotFree(st, room, s) });
                return J(RoomJson(st, room, slots, NextText(st, NextFree(st, room, day < st.Today ? st.Now : day, 30))));
            }));
            api.MapPost("/roombooking/reserve", R(st, (w, b) => J(Reserve(st, w, b)), readBody: true));
            api.MapGet("/roombooking/reservations/{email}", (HttpContext c, string email) => H(c, st, (w, b) =>
            {
                var user = Own(st, w, email);
                return J(st.Bookings.Where(x => ApiData.Eq(x.Email, user.Mail) && x.To > st.Now).OrderBy(x => x.From)
                    .Select(x => new { booking_id = x.Id, fromdate = x.From, todate = x.To, itemname = rb.Rooms.FirstOrDefault(r => r.Id == x.RoomId)?.Name }));
            }));
            api.MapPost("/roombooking/cancel", R(st, (w, b) =>
            {
                var id = b.ValueKind == JsonValueKind.String ? b.GetString() : Str(b, "booking_id") ?? Str(b, "bookingId");
                var booking = st.Bookings.FirstOrDefault(x => ApiData.Eq(x.Id, id));
                string error = null;
                if (booking == null)
                {
                    error = $"Booking {id} was not found.";
                }
                else if (!ApiData.Eq(booking.Email, w.Caller.Mail) && !ApiData.Eq(booking.Email, w.User.Mail))
                {
                    error = "You can only cancel your own bookings.";
                }
                else if (booking.From <= st.Now)
                {
                    error = "This booking has already started and cannot be cancelled.";
                }
                else
                {
                    st.Bookings.Remove(booking);
                }

                return J(new { booking_id = id, cancelled = error == null, error });
            }, readBody: true));

            // 47, 48 service status
            var ss = d.ServiceStatus;
            api.MapGet("/servicestatus/summary", R(st, (w, b) =>
                J(new { Status = ss.Systems.Any(x => x.IncidentLevel < 5) ? 1 : 0, ss.ServiceStatusUrl })));
            api.MapGet("/servicestatus/detail", R(st, (w, b) =>
            {
                var worst = ss.Systems.Count == 0 ? 5 : ss.Systems.Min(x => x.IncidentLevel);
                var level = worst >= 5 ? 3 : worst >= 3 ? 2 : 1;
                var text = level == 3 ? "All systems are operational." : level == 2 ? "Some systems have minor issues." : "Some systems have a major outage.";
                return J(new { StatusText = text, StatusLevel = level, ss.Systems, ss.ServiceStatusPublicPage });
            }));

            // 49-51 user
            api.MapGet("/user/{username}", (HttpContext c, string username) => H(c, st, (w, b) =>
            {
                var user = d.FindUser(username);
                if (user == null)
                {
                    return Unauthorized(c, "invalid_request", $"Unknown user {username}");
                }

                Own(st, w, username);
                return J(new
                {
                    username = user.Username, type = user.Type, userid = user.UserId, studentcohort = user.Cohort,
                    displayname = user.DisplayName, canemulate = user.CanEmulate
                });
            }));
            api.MapPost("/user/deviceinfo", R(st, (w, b) =>
            {
                var user = Own(st, w, Str(b, "username"));
                st.DeviceInfos[user.Username] = b;
                return J(new { Ok = true });
            }, readBody: true));
            api.MapPost("/user/register", R(st, (w, b) =>
            {
                var user = Own(st, w, Str(b, "username"));
                if (string.IsNullOrEmpty(Str(b, "channelId")))
                {
                    return J(new { Ok = false });
                }

                st.Registrations[user.Username] = b;
                return J(new { Ok = true });
            }, readBody: true));
        }

        // ---------- request plumbing ----------

        /// <summary>
        /// Reads the body (when asked), then under the state's lock checks the bearer token and runs the handler;
        /// a Refusal becomes its status with an Error header.
        /// </summary>
        private static async Task<IResult> H(HttpContext c, ApiState st, Func<Who, JsonElement, IResult> handler, bool readBody = false)
        {
            var body = default(JsonElement);
            if (readBody)
            {
                using var reader = new StreamReader(c.Request.Body, Encoding.UTF8);
                var text = await reader.ReadToEndAsync();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    try
                    {
                        body = JsonDocument.Parse(text).RootElement.Clone();
                    }
                    catch (JsonException)
                    {
                        body = JsonSerializer.SerializeToElement(text.Trim());
                    }
                }
            }

            lock (st)
            {
                var who = Authenticate(c, st, out var fail);
                if (who == null)
                {
                    return fail;
                }

                try
                {
                    return handler(who, body);
                }
                catch (Refusal r)
                {
                    c.Response.Headers["Error"] = new string(r.Message.Select(ch => ch < 128 && ch >= 32 ? ch : '?').ToArray()).Replace(' ', '+');
                    return Results.Json(new { error = r.Message }, Out, statusCode: r.Status);
                }
            }
        }

        /// <summary>Reads the unsigned JWT: its upn names the user; an expired token or an unknown user gets 401.</summary>
        private static Who Authenticate(HttpContext c, ApiState st, out IResult fail)
        {
            fail = null;
            var auth = c.Request.Headers.Authorization.ToString();
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || auth.Length <= 7)
            {
                fail = Unauthorized(c, null, "A bearer token is required.");
                return null;
            }

            JsonElement payload;
            try
            {
                // Only the payload segment is decoded, and the signature segment is never checked,
                // nor are the audience or issuer. Microsoft Graph, by contrast, rejects a token
                // whose signature does not validate or that was issued for another audience.
                var parts = auth.Substring(7).Trim().Split('.');
                var p = parts[1].Replace('-', '+').Replace('_', '/');
                p = p.PadRight(p.Length + (4 - p.Length % 4) % 4, '=');
                payload = JsonDocument.Parse(Convert.FromBase64String(p)).RootElement.Clone();
            }
            catch (Exception)
            {
                fail = Unauthorized(c, "invalid_token", "The token could not be read.");
                return null;
            }

            if (payload.TryGetProperty("exp", out var exp) && exp.TryGetInt64(out var seconds) && DateTimeOffset.FromUnixTimeSeconds(seconds) <= DateTimeOffset.UtcNow)
            {
                fail = Unauthorized(c, "invalid_token", "The token is expired.");
                return null;
            }

            if (st.TokensValidAfter.HasValue && payload.TryGetProperty("iat", out var iat) && iat.TryGetDouble(out var issued)
                && issued < st.TokensValidAfter.Value.ToUnixTimeMilliseconds() / 1000.0)
            {
                fail = Unauthorized(c, "invalid_token", "The token was revoked.");
                return null;
            }

            var upn = Str(payload, "upn") ?? Str(payload, "preferred_username") ?? Str(payload, "unique_name");
            var caller = st.Data.FindUser(upn);
            // Microsoft Graph answers /me from the directory account the token belongs to. This
            // stub instead builds a user only from the token's upn and name claims when the data
            // has no such user. For that user, /me gives null for id, mail, givenName and surname.
            if (caller == null && !string.IsNullOrEmpty(upn) && c.Request.Path.StartsWithSegments("/v1.0/me"))
            {
                // Graph knows every account that the sign-in service signs in; only the university's API may not.
                caller = new UserData { Username = upn, Upn = upn, DisplayName = Str(payload, "name") };
            }

            if (caller == null)
            {
                fail = Unauthorized(c, "invalid_token", "The user is not known to this service.");
                return null;
            }

            var who = new Who { Caller = caller, User = caller, Http = c };
            if (ApiData.Eq(c.Request.Headers["Emulate"].ToString(), "yes") && caller.CanEmulate
                && st.Emulations.TryGetValue(caller.Username, out var emulated) && st.Data.FindUser(emulated) is UserData student)
            {
                who.User = student;
                who.Emulating = true;
            }

            return who;
        }

        private static IResult Unauthorized(HttpContext c, string error, string description)
        {
            // This flat { error, message } body is also what /v1.0/me returns on a 401. Microsoft
            // Graph differs: it nests its error as an object holding a code and a message.
            c.Response.Headers.WWWAuthenticate = error == null ? "Bearer" : $"Bearer error=\"{error}\", error_description=\"{description}\"";
            return Results.Json(new { error = error ?? "unauthorized", message = description }, Out, statusCode: 401);
        }

        /// <summary>A handler that needs only the request (typed so that minimal APIs run the IResult it returns).</summary>
        private static Delegate R(ApiState st, Func<Who, JsonElement, IResult> handler, bool readBody = false) =>
            (Func<HttpContext, Task<IResult>>)(c => H(c, st, handler, readBody));

        private static IResult J(object value) => Results.Json(value, Out);

        /// <summary>The user a path names (id, user name, upn or mail); it must be the caller or the emulated student.</summary>
        private static UserData Own(ApiState st, Who w, string key)
        {
            var user = st.Data.FindUser(key) ?? throw new Refusal(404, $"No record for {key}");
            if (user != w.User && user != w.Caller)
            {
                throw new Refusal(403, "You are not authorized to view another user's data.");
            }

            return user;
        }

        private static string Str(JsonElement e, string name)
        {
            if (e.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            foreach (var p in e.EnumerateObject())
            {
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                        : p.Value.ValueKind == JsonValueKind.Null ? null : p.Value.GetRawText();
                }
            }

            return null;
        }

        private static DateTime Day(string ddMMyyyy) =>
            DateTime.TryParseExact(ddMMyyyy, "ddMMyyyy", Inv, DateTimeStyles.None, out var v) ? v : throw new Refusal(400, $"Bad date {ddMMyyyy}, expected ddMMyyyy");

        private static string DateText(DateTime d) => d.ToString("yyyy-MM-dd", Inv);

        private static int Percent(int done, int total) => total == 0 ? 0 : (int)Math.Round(100.0 * done / total);

        private static bool Flag(string s) => bool.TryParse(s, out var v) && v;

        private static HashSet<string> Ids(string s) =>
            new HashSet<string>((s ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries), StringComparer.OrdinalIgnoreCase);

        // ---------- student data, dates materialised from today ----------

        private sealed class Enrolled
        {
            public EnrolmentData Data;
            public TermData Term;
            public DateTime Start;
            public DateTime End;
        }

        private static List<Enrolled> Enrolments(ApiState st, UserData user) =>
            st.Data.Enrolments.Where(e => ApiData.Eq(e.User, user.Username)).Select(e =>
            {
                var term = st.Data.Terms.FirstOrDefault(t => t.Code == e.TermCode) ?? new TermData { Code = e.TermCode, Name = e.TermCode };
                return new Enrolled { Data = e, Term = term, Start = st.Today.AddDays(term.StartOffset), End = st.Today.AddDays(term.EndOffset) };
            }).ToList();

        private static object CourseJson(Enrolled x)
        {
            var e = x.Data;
            return new
            {
                e.CourseId, e.TermCode, e.OfferTypeCode, e.CourseName, StudyPeriod = x.Term.Name, CourseYear = x.Start.Year.ToString(Inv),
                e.SubjectArea, e.CatalogNumber, CareerTermStartDate = x.Start,
                MoodleCourseUrl = e.HasMoodle ? $"https://learn.uni.example/course/view.php?idnumber={e.CourseId}-{e.TermCode}" : null,
                CourseGrade = e.Grade, e.ProgramCode, e.ProgramName,
                CourseOutlineUrl = e.HasOutline ? $"https://www.uni.example/course-outlines/{e.SubjectArea}{e.CatalogNumber}-{e.TermCode}" : null,
                EReadingsUrl = e.HasEReadings ? $"https://library.uni.example/ereadings/{e.SubjectArea}{e.CatalogNumber}" : null,
                MCEUrl = e.HasMce ? $"https://mce.uni.example/course/{e.CourseId}" : null,
                e.MoodleEnvironment, BFS = e.Bfs
            };
        }

        private sealed class Lesson
        {
            public ClassData Class;
            public EnrolmentData Enrolment;
            public DateTime Start;
            public DateTime End;
        }

        /// <summary>The user's classes in the configured weeks (relative to this week's Monday), inside their course's term.</summary>
        private static List<Lesson> Classes(ApiState st, UserData user)
        {
            var monday = ApiState.MondayOf(st.Today);
            var enrolments = Enrolments(st, user);
            var result = new List<Lesson>();
            foreach (var cl in st.Data.Classes.Where(x => ApiData.Eq(x.User, user.Username)))
            {
                foreach (var week in st.Data.ClassWeeks)
                {
                    var day = monday.AddDays(7 * week + cl.Weekday - 1);
                    var e = enrolments.FirstOrDefault(x => x.Data.CourseId == cl.CourseId && x.Start <= day && day <= x.End);
                    if (e != null)
                    {
                        result.Add(new Lesson { Class = cl, Enrolment = e.Data, Start = ApiState.At(day, cl.Start), End = ApiState.At(day, cl.End) });
                    }
                }
            }

            return result;
        }

        private static object ClassJson(Lesson x) => new
        {
            ClassDate = x.Start.Date, ClassStartTime = x.Start, ClassEndTime = x.End, x.Class.Campus, x.Class.Room, x.Class.ClassType,
            x.Enrolment.CourseId, x.Enrolment.SubjectArea, x.Enrolment.CatalogNumber, x.Enrolment.TermCode, x.Enrolment.CourseName
        };

        private sealed class Assessed
        {
            public AssessmentData Data;
            public DateTime Due;
            public DateTime Deadline;
            public object Json;
        }

        private static List<Assessed> Assessments(ApiState st, UserData user)
        {
            var enrolments = Enrolments(st, user);
            return st.Data.Assessments.Where(a => ApiData.Eq(a.User, user.Username)).Select(a =>
            {
                var due = ApiState.At(st.Today.AddDays(a.DueOffset), a.DueTime);
                DateTime? open = a.OpenOffset.HasValue ? ApiState.At(st.Today.AddDays(a.OpenOffset.Value), "09:00") : (DateTime?)null;
                DateTime? global = a.GlobalExtensionOffset.HasValue ? ApiState.At(st.Today.AddDays(a.GlobalExtensionOffset.Value), a.DueTime) : (DateTime?)null;
                DateTime? own = a.IndividualExtensionOffset.HasValue ? ApiState.At(st.Today.AddDays(a.IndividualExtensionOffset.Value), a.DueTime) : (DateTime?)null;
                var deadline = new[] { due, global ?? due, own ?? due }.Max();
                var e = enrolments.Where(x => x.Data.CourseId == a.CourseId).OrderByDescending(x => x.Start <= due && due <= x.End).FirstOrDefault()?.Data;
                var exam = a.IsExam == "1";
                return new Assessed
                {
                    Data = a, Due = due, Deadline = deadline,
                    Json = new
                    {
                        StudentsDueDateTime = due, AssessmentOpenDateTime = open, IsExam = a.IsExam ?? "0", AssessmentName = a.Name,
                        CourseName = e?.CourseName, MoodleCourseModuleId = a.ModuleId, a.SubmissionStatus,
                        ExtensionUrl = exam ? null : $"https://learn.uni.example/extension/request?cmid={a.ModuleId}",
                        SubmitUrl = exam ? null : $"https://learn.uni.example/mod/{a.Type}/view.php?id={a.ModuleId}",
                        a.Grade, CourseYear = due.Year, e?.TermCode,
                        SubmissionOpen = a.SubmissionOpen && st.Now < deadline && (open == null || open <= st.Now),
                        GlobalExtensionDateTime = global, IndividualExtensionDateTime = own, AssessmentType = a.Type ?? "assign"
                    }
                };
            }).ToList();
        }

        private static IEnumerable<AnnouncementData> Announcements(ApiState st, UserData user) =>
            st.Data.Announcements
                .Where(a => st.Today.AddDays(a.StartOffset) <= st.Now && st.Now < st.Today.AddDays(a.EndOffset))
                .Where(a => a.Cohorts == null || a.Cohorts.Count == 0 || a.Cohorts.Any(x => ApiData.Eq(x, user.Cohort)));

        private static object AnnouncementJson(ApiState st, AnnouncementData a) => new
        {
            a.AnnounceId, a.Heading, a.Subheading, AnnouncementStartDate = st.Today.AddDays(a.StartOffset), a.IsPriority, a.Priority,
            HtmlBody = WebUtility.HtmlEncode(a.Html ?? "")
        };

        private static NeedToCourseData NeedToOf(ApiData d, string courseId, string termCode) =>
            d.NeedTo.FirstOrDefault(n => ApiData.Eq(n.CourseId, courseId) && ApiData.Eq(n.TermCode, termCode));

        private static object StudentTick(ApiState st, UserData user, string kind, long id)
        {
            var t = st.Tick(user.UserId, kind, id);
            return new { studentId = user.UserId, isComplete = t?.IsComplete == true, completedDate = t?.CompletedDate?.ToString("s", Inv) };
        }

        private static PrintData PrintOf(ApiState st, Who w, string username)
        {
            var user = Own(st, w, username);
            return st.Data.Print.FirstOrDefault(p => ApiData.Eq(p.User, user.Username)) ?? new PrintData { User = user.Username };
        }

        private static object AllowanceJson(ApiState st, PrintData p) =>
            p.Allowances.Select(x => new { allowancedesc = x.Desc, allowancedate = st.Today.AddDays(x.DayOffset), allowanceamount = x.Amount })
                .OrderByDescending(x => x.allowancedate).ToList();

        private static object UsageJson(ApiState st, PrintData p) =>
            p.Usage.Select(x => new { usagedesc = x.Desc, usagedate = st.Today.AddDays(x.DayOffset), usageamount = x.Amount })
                .OrderByDescending(x => x.usagedate).ToList();

        // ---------- shared data ----------

        private static object VersionJson(VersionData v) => new { hash = v.Hash, versionnumber = v.VersionNumber, allowed = v.Allowed, devicetype = v.DeviceType };

        private static object LinkJson(LinkData l) => new { l.Key, l.Title, l.Icon, l.Url };

        private static object LocationJson(HttpContext c, LocationData l)
        {
            var urls = new List<object>();
            if (l.HasAccessMap)
            {
                urls.Add(new { UrlTypeCode = "ACCESSMAP", Url = $"{c.Request.Scheme}://{c.Request.Host}/files/maps/{l.Code}-access.pdf" });
            }

            if (!string.IsNullOrEmpty(l.FloorPlanUrl))
            {
                urls.Add(new { UrlTypeCode = "FLOORPLAN", Url = l.FloorPlanUrl });
            }

            return new { l.ID, l.Code, l.Name, l.Description, l.CampusCode, l.Longitude, l.Latitude, LocationUrls = urls };
        }

        private static object PoolJson(PcPoolData p) => new
        {
            name = p.Name, label = p.Label, campus = p.Campus, free = Math.Max(0, p.Total - p.InUse).ToString(Inv), status = p.Status, access = p.Access,
            total = p.Total.ToString(Inv), inuse = p.InUse.ToString(Inv), lat = p.Lat, @long = p.Long
        };

        // ---------- room booking ----------

        private static RoomData Room(RoomBookingData rb, string id) =>
            rb.Rooms.FirstOrDefault(r => ApiData.Eq(r.Id, id)) ?? throw new Refusal(404, $"Unknown room {id}");

        private static object RoomJson(ApiState st, RoomData r, object slots, string next) => new
        {
            id = r.Id, name = r.Name, description = r.Description, image = r.Image, capacity = r.Capacity, isaccessible = r.IsAccessible,
            formid = r.FormId, nextavailable = next, isrestricted = r.IsRestricted, restrictedroomurl = r.RestrictedRoomUrl, bookingtimeslots = slots
        };

        /// <summary>Reads the app's "yyyy-MM-dd-hh-mm-tt" (also 24-hour "yyyy-MM-dd-HH-mm" and ISO).</summary>
        private static DateTime BookingTime(string s)
        {
            var t = (s ?? "").Trim().ToUpperInvariant().Replace(".", "");
            var formats = new[] { "yyyy-MM-dd-hh-mm-tt", "yyyy-MM-dd-h-mm-tt", "yyyy-MM-dd-HH-mm", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm", "yyyy-MM-dd" };
            return DateTime.TryParseExact(t, formats, Inv, DateTimeStyles.None, out var v) ? v : throw new Refusal(400, $"Bad date and time {s}");
        }

        private static int Minutes(string duration) => int.TryParse(duration, out var m) && m > 0 ? m : 30;

        private static IEnumerable<DateTime> Slots(RoomBookingData rb, DateTime day)
        {
            for (var t = ApiState.At(day, rb.OpenFrom); t < ApiState.At(day, rb.OpenTo); t = t.AddMinutes(30))
            {
                yield return t;
            }
        }

        /// <summary>A 30-minute cell is bookable: not started, within the booking window and opening hours, and not booked.</summary>
        private static bool SlotFree(ApiState st, RoomData room, DateTime start)
        {
            var rb = st.Data.RoomBooking;
            return start >= st.Now && start.Date <= st.Today.AddDays(rb.DaysAhead)
                && start.Minute % 30 == 0 && start >= ApiState.At(start, rb.OpenFrom) && start.AddMinutes(30) <= ApiState.At(start, rb.OpenTo)
                && !st.Bookings.Any(b => ApiData.Eq(b.RoomId, room.Id) && b.From < start.AddMinutes(30) && start < b.To);
        }

        private static bool FreeFor(ApiState st, RoomData room, DateTime start, int minutes)
        {
            for (var t = start; t < start.AddMinutes(minutes); t = t.AddMinutes(30))
            {
                if (!SlotFree(st, room, t))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>The first start at or after <paramref name="from"/> (on the half-hour) with <paramref name="minutes"/> free.</summary>
        private static DateTime? NextFree(ApiState st, RoomData room, DateTime from, int minutes)
        {
            var t = from.Date.AddMinutes(Math.Ceiling(from.TimeOfDay.TotalMinutes / 30) * 30);
            var last = st.Today.AddDays(st.Data.RoomBooking.DaysAhead + 1);
            for (; t < last; t = t.AddMinutes(30))
            {
                if (FreeFor(st, room, t, minutes))
                {
                    return t;
                }
            }

            return null;
        }

        private static string NextText(ApiState st, DateTime? t)
        {
            if (t == null)
            {
                return "Not available in the booking period";
            }

            var day = t.Value.Date == st.Today ? "Today" : t.Value.Date == st.Today.AddDays(1) ? "Tomorrow" : t.Value.ToString("ddd d MMM", Inv);
            return $"{day} {t.Value.ToString("h:mm tt", Inv)}";
        }

        /// <summary>
        /// roombooking/reserve: checks and stores a booking. A booking refused for what it asks answers with no
        /// booking_id and the reason in errors as "&lt;p&gt;...&lt;/p&gt;"; a call with another user's email is a 403.
        /// </summary>
        private static object Reserve(ApiState st, Who w, JsonElement b)
        {
            var rb = st.Data.RoomBooking;
            var user = st.Data.FindUser(Str(b, "email"));
            if (user == null || (user != w.User && user != w.Caller))
            {
                throw new Refusal(403, "Rooms can only be booked with your own email address.");
            }

            if (!DateTime.TryParse(Str(b, "start"), Inv, DateTimeStyles.None, out var start))
            {
                throw new Refusal(400, "A start date and time is required.");
            }

            if (!b.TryGetProperty("bookings", out var list) || list.ValueKind != JsonValueKind.Array || list.GetArrayLength() == 0)
            {
                throw new Refusal(400, "No room was given to book.");
            }

            var wanted = new List<(RoomData room, DateTime to)>();
            foreach (var item in list.EnumerateArray())
            {
                var room = Room(rb, Str(item, "id"));
                if (room.IsRestricted)
                {
                    return Refused($"{room.Name} is restricted and must be booked through its own page.");
                }

                if (!DateTime.TryParse(Str(item, "to"), Inv, DateTimeStyles.None, out var to) || to <= start)
                {
                    return Refused("The booking must end after it starts.");
                }

                if (start.Minute % 30 != 0 || to.Minute % 30 != 0 || start.Second != 0 || to.Second != 0)
                {
                    return Refused("Bookings start and end on the hour or half-hour.");
                }

                if ((to - start).TotalMinutes > rb.MaxMinutes)
                {
                    return Refused($"A booking can be at most {rb.MaxMinutes} minutes long.");
                }

                if (start < st.Now)
                {
                    return Refused("The booking cannot start in the past.");
                }

                if (start.Date > st.Today.AddDays(rb.DaysAhead))
                {
                    return Refused($"Bookings can be made at most {rb.DaysAhead} days ahead.");
                }

                if (start < ApiState.At(start, rb.OpenFrom) || to > ApiState.At(start, rb.OpenTo))
                {
                    return Refused($"Rooms can be booked between {rb.OpenFrom} and {rb.OpenTo}.");
                }

                if (!FreeFor(st, room, start, (int)(to - start).TotalMinutes))
                {
                    return Refused($"{room.Name} is already booked for part of the selected time.");
                }

                wanted.Add((room, to));
            }

            var bookedToday = st.Bookings.Where(x => ApiData.Eq(x.Email, user.Mail) && x.From.Date == start.Date).Sum(x => (x.To - x.From).TotalMinutes);
            if (bookedToday + wanted.Sum(x => (x.to - start).TotalMinutes) > rb.MaxMinutes)
            {
                return Refused($"A booking limit of {rb.MaxMinutes} minutes per day across all locations applies.");
            }

            var ids = new List<string>();
            foreach (var (room, to) in wanted)
            {
                var id = "B-" + st.NextBookingNumber++;
                st.Bookings.Add(new Booking
                {
                    Id = id, RoomId = room.Id, From = start, To = to, Email = user.Mail,
                    FirstName = Str(b, "fname") ?? user.GivenName, LastName = Str(b, "lname") ?? user.Surname
                });
                ids.Add(id);
            }

            return new { booking_id = string.Join(",", ids), errors = (string)null };
        }

        private static object Refused(string reason) => new { booking_id = (string)null, errors = $"<p>{reason}</p>" };

        // ---------- a tiny PDF for the campus access maps ----------

        private static byte[] TinyPdf(string text)
        {
            var content = $"BT /F1 24 Tf 72 720 Td ({text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }

            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var o in offsets)
            {
                pdf.Append($"{o:D10} 00000 n \n");
            }

            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
