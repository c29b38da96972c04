/*
 * Loads one course's weekly learning-progress items for the current user and exposes them, with
 * loading, error and no-data flags, for page binding. Init stores the CourseModel. Each time the
 * view appears, and on the refresh command, LoadData clears the flags and LoadWeeks fetches
 * through the cache helper. The fetched data is mapped to WeeksModel with AutoMapper, and each
 * week gets its need-to-know and need-to-do items. An Unauthorized HTTP error goes to the token
 * expiry service with a retry callback, and tapping a week pushes the detail page model for that
 * week.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using FreshMvvm;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;
using FenraLix.Models;
using AutoMapper;
using System.Net;
using Syncfusion.ListView.XForms;
using FenraLix.SharedServices;
using FenraLix.Persistence;
using FenraLix.Model.Models;

namespace FenraLix.Features
{
    public class NeedToPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Starts empty rather than null, so NeedToWeeksAvailable is false and Any() can run before
        /// the first load.
        /// </summary>
        private List<WeeksModel> needToWeeks = new List<WeeksModel>();
        private bool isBusy;
        private bool isError;
        private bool showNoDataMsg;
        private CourseModel currentCourse;

        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public string CurrentCourseName => CurrentCourse?.CourseName;

        public List<WeeksModel> NeedToWeeks
        {
            get
            {
                return needToWeeks;
            }
            set
            {
                // List does not override Equals, so this is a reference check: assigning the same
                // instance does nothing, while any new list raises notifications even if its
                // contents match.
                if(Equals(needToWeeks, value))
                {
                    return;
                }

                needToWeeks = value;
                // NeedToWeeksAvailable and DataIsLoading are computed from this list, so they are
                // raised too and bindings re-read them.
                RaisePropertyChanged(nameof(NeedToWeeksAvailable));
                RaisePropertyChanged(nameof(DataIsLoading));
                RaisePropertyChanged(nameof(NeedToWeeks));
            }
        }

        /// <summary>
        /// Checks for null because the error path sets NeedToWeeks to null.
        /// </summary>
        public bool NeedToWeeksAvailable => NeedToWeeks != null && NeedToWeeks.Any();

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                if(isBusy == value)
                {
                    return;
                }

                isBusy = value;
                // Each of the four state setters raises DataIsLoading, because that property is
                // derived from all of them.
                RaisePropertyChanged(nameof(DataIsLoading));
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public bool IsError
        {
            get
            {
                return isError;
            }
            set
            {
                if(isError == value)
                {
                    return;
                }

                isError = value;
                RaisePropertyChanged(nameof(DataIsLoading));
                RaisePropertyChanged(nameof(IsError));
            }
        }

        public bool ShowNoDataMsg
        {
            get
            {
                return showNoDataMsg;
            }
            set
            {
                if(showNoDataMsg == value)
                {
                    return;
                }

                showNoDataMsg = value;
                RaisePropertyChanged(nameof(DataIsLoading));
                RaisePropertyChanged(nameof(ShowNoDataMsg));
            }
        }

        /// <summary>
        /// True only while nothing else is shown. For example, after LoadData clears the flags and
        /// before any weeks arrive, all four terms are false and this is true. During a pull
        /// refresh IsBusy is true, so this is false.
        /// </summary>
        public bool DataIsLoading => !IsBusy && !NeedToWeeksAvailable && !IsError && !ShowNoDataMsg;

        bool showExtraPadding;
        public bool ShowExtraPadding
        {
            get
            {
              return showExtraPadding;
            }
            private set
            {
                if(showExtraPadding == value)
                {
                    return;
                }

                showExtraPadding = value;
                RaisePropertyChanged(nameof(ShowExtraPadding));
            }
        }


        public NeedToPageModel(ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
            // Padding is only recalculated when display info changes, for example on rotation. It
            // is not computed at construction, so it starts false.
            Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        void DeviceDisplay_MainDisplayInfoChanged(object sender, Xamarin.Essentials.DisplayInfoChangedEventArgs e)
        {
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
            {
                // Keeps only the major version: "13.4.1" becomes "13", and "12" stays "12".
                var osVersion = Xamarin.Essentials.DeviceInfo.VersionString.Contains(".") ? Xamarin.Essentials.DeviceInfo.VersionString.Split('.')[0] : Xamarin.Essentials.DeviceInfo.VersionString;
                // If parsing fails, myint stays 0, so the padding is off.
                int.TryParse(osVersion, out var myint);
                // An iOS version of 11 or later in landscape gives true, and portrait gives false.
                // On other platforms the value is never changed.
                ShowExtraPadding  = myint >= 11 && e.DisplayInfo.Orientation == Xamarin.Essentials.DisplayOrientation.Landscape;
            }
        }


        /// <summary>
        /// Private, but it still raises notifications so that the bound CurrentCourseName updates.
        /// </summary>
        private CourseModel CurrentCourse
        {
            get { return currentCourse; }
            set
            {
                if(Equals(currentCourse, value))
                {
                    return;
                }

                currentCourse = value;
                RaisePropertyChanged(nameof(CurrentCourseName));
                RaisePropertyChanged(nameof(CurrentCourse));
            }
        }

        public override void Init(object initData)
        {
            // Any other initData is ignored and CurrentCourse stays as it was. If it is null,
            // LoadWeeks throws when it reads CourseId, and the catch block puts the page into
            // error state.
            if(initData is CourseModel data)
            {
                CurrentCourse = data;
            }
        }

        public Command RefreshCommand
        {
            get
            {
                // A new Command is built on every get. The IsBusy check stops a second refresh
                // from starting while one is still running.
                return new Command(async () =>
                {
                    if(!IsBusy)
                    {
                        IsBusy = true;
                        await LoadData(true);
                        IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// Reloads with refresh true every time the page appears, not only the first time.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {

            base.ViewIsAppearing(sender, e);
             await LoadData(true);
        }

        public async Task LoadData(bool refresh = false)
        {
            // Clears the error and no-data flags before fetching, so DataIsLoading can turn true
            // while the load runs.
            IsError = false;
            ShowNoDataMsg = false;

            await LoadWeeks(refresh);
        }

        void LoadMockData()
        {
            var list = new List<WeeksModel>();

            var week1 = new WeeksModel
            {
                CourseId = "1234",
                Name = "Week 1",
                StartDate = DateTime.Now.AddDays(-1).ToShortDateString(),
                EndDate = DateTime.Now.ToShortDateString(),
                WeekNTKList = new List<WeekNeedToModel> { new WeekNeedToModel { Title = "Week 1 NTD 1" },new WeekNeedToModel { Title = "Week 1 NTD 2" } }
            };

            list.Add(week1);

            var week2 = new WeeksModel
            {
                CourseId = "1234",
                Name = "Week 2",
                StartDate = DateTime.Now.AddDays(-1).ToShortDateString(),
                EndDate = DateTime.Now.ToShortDateString()
            };

            list.Add(week2);

            NeedToWeeks = list;
        }

        async Task LoadWeeks(bool refresh = false)
        {
            try
            {
                string usrName, usrId, courseId, termCode, offerTypeCode;

                // In emulate mode, the user name is read from a different secure-storage key.
                if (App.GlobalInitData.IsEmulate)
                {
                    usrName = await Xamarin.Essentials.SecureStorage.GetAsync("emulatestudentname");
                }
                else
                {
                    usrName = await Xamarin.Essentials.SecureStorage.GetAsync("graph_account_name");
                }
                
                usrId = App.GlobalInitData.CurrentUserId;
                courseId = CurrentCourse.CourseId;
                termCode = CurrentCourse.TermCode;
                offerTypeCode = CurrentCourse.OfferTypeCode;

                // With no user id, nothing is fetched and NeedToWeeks keeps its previous value,
                // which then decides ShowNoDataMsg.
                if (!string.IsNullOrEmpty(App.GlobalInitData.CurrentUserId))
                {
                    List<NeedToWeeksDataModel> needToWeeksDatas;

                    // For user "u1", course "C100" and term "T2", the cache key is
                    // "lrnprgrss_u1_C100_T2". offerTypeCode is passed to the helper but is not
                    // part of the key.
                    needToWeeksDatas = await _cacheHelper.GetLearningProgressItems("lrnprgrss_" + usrId + "_" + courseId + "_" + termCode, usrId,usrName, 
                        courseId, termCode, offerTypeCode, refresh);

                    if (needToWeeksDatas != null)
                    {
                        // The new list is assigned, and its notifications raised, before the loop
                        // below fills each week's item lists in place.
                        NeedToWeeks = AutoMapper.Mapper.Map<List<WeeksModel>>(needToWeeksDatas);

                        foreach (var week in NeedToWeeks)
                        {
                            // GetNTKSList is run again for every week, so the work grows with
                            // weeks × source entries. A week matches an array through the WeekId
                            // of that array's first item. Empty arrays are skipped, and if several
                            // arrays match, the last one wins.
                            foreach (var ntkArray in GetNTKSList(needToWeeksDatas))
                            {
                                if (ntkArray.Length > 0 && week.Id == ntkArray[0].WeekId)
                                {
                                    week.WeekNTKList = AutoMapper.Mapper.Map<List<WeekNeedToModel>>(ntkArray.ToList());
                                    // Need-to-do items sit inside each need-to-know item. Null
                                    // lists count as empty, and all of them are flattened into one
                                    // list for the week.
                                    var ntdList = ntkArray.ToList().SelectMany(x => x.NeedToDoList ?? new List<NTDItemModel>())?.ToList();
                                    week.WeekNTDList = AutoMapper.Mapper.Map<List<WeekNeedToModel>>(ntdList);
                                }
                            }

                        }
                    }

                }

                // The no-data message appears whenever the load ends with zero weeks.
                ShowNoDataMsg = !NeedToWeeks.Any();
            }
            catch(Exception ex)
            {
                if (ex is FenraLix.Core.Exceptions.AppHttpException t)
                {
                    if (t.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // The retry callback clears IsBusy and runs LoadWeeks again with the same
                        // refresh flag.
                        Action a = async () =>
                        {
                            IsBusy = false;
                            await LoadWeeks(refresh);
                        };
                        // If the service reports that it handled the challenge, the method returns
                        // and leaves the error state untouched. Otherwise it falls through to the
                        // error handling below.
                        if (await _tokenExpiryHandlingService.HandleChallengeFromWebApi(t.HttpHeaderList,this, a))
                        {
                            return;
                        }

                    }
                }
                // Any other failure clears the list and sets both IsError and ShowNoDataMsg, which
                // makes DataIsLoading false.
                NeedToWeeks = null;
                IsError = true;
                ShowNoDataMsg = true;
            }
        }

        /// <summary>
        /// Lazily yields one array per source entry, in order, made from that entry's
        /// NeedToKnowList.
        /// </summary>
        IEnumerable<NTKItemModel[]> GetNTKSList(List<NeedToWeeksDataModel> needToWeeksDatas)
        {
            for (int i = 0; i < needToWeeksDatas.Count; i++)
            {
                yield return needToWeeksDatas[i].NeedToKnowList.ToArray();
            }
        }

        public Command WeekSelectedCommand
        {
            get
            {
                return new Command((object selectedWeek) =>
                {
                    // Only tap event args from the Syncfusion list view trigger navigation; any
                    // other parameter is ignored. If ItemData is not a WeeksModel, null is passed
                    // on.
                    if (selectedWeek is Syncfusion.ListView.XForms.ItemTappedEventArgs t)
                    {
                        var week = t.ItemData as WeeksModel;
                        CoreMethods.PushPageModel<Features.NeedTo.NeedToDetailPageModel>(week);
                    }
                });
            }
        }

    }
}
