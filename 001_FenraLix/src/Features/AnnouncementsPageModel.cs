/*
 * Loads the current user's announcements through the cache helper, maps them to AnnouncementModel,
 * sorts them and exposes them to the view along with a busy flag and an error message.
 * GetAnnouncements is the single load path, and both the view appearing and the refresh command go
 * through it. IsBusy blocks refreshes and taps while a load is running. An Unauthorized HTTP
 * failure goes to the token expiry service with a callback that retries the same load. Tapping an
 * announcement pushes the detail page model with that item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core.Exceptions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class AnnouncementsPageModel : FreshBasePageModel
    {
        private readonly FenraLix.Persistence.ICacheHelper _cacheHelper;
        private readonly FenraLix.SharedServices.ITokenExpiryHandlingService _tokenExpiryHandlingService;

        private GlobalInitData gid;
        public GlobalInitData GlobalInitData
        {
            set
            {
                if (object.Equals(gid, value))
                    return;
                gid = value;
                RaisePropertyChanged();
            }
            get { return gid; }
        }

        private bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        private ICommand refreshCommand;
        private ICommand _RefreshCommand
        {
            get { return refreshCommand; }
            set
            {
                if (object.Equals(refreshCommand, value))
                    return;
                refreshCommand = value;
                RaisePropertyChanged("RefreshCommand");
                RaisePropertyChanged("_RefreshCommand");
            }
        }
        public ICommand RefreshCommand
        {
            // The command is created on the first read and stored through the private setter, so
            // every later read returns the same instance.
            get { return _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand())); }
        }

        private List<AnnouncementModel> _announcements = new List<AnnouncementModel>();
        public List<AnnouncementModel> Announcements
        {

            get { return _announcements; }
            set
            {
                if (object.Equals(_announcements, value))
                    return;
                _announcements = value;
                RaisePropertyChanged();
            }
        }

        private string _error;
        public string AnnouncementsError
        {

            get { return _error; }
            set
            {
                if (String.Equals(_error, value, StringComparison.Ordinal))
                    return;
                _error = value;
                RaisePropertyChanged();
            }
        }

        private Command _AnnouncementTapCommand;
        public Command AnnouncementTapCommand
        {

            get
            {
                return _AnnouncementTapCommand;
            }

            protected set
            {
                if (object.Equals(_AnnouncementTapCommand, value))
                    return;

                _AnnouncementTapCommand = value;
                RaisePropertyChanged();
            }
        }

        public AnnouncementsPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // GetAnnouncements reads CurrentUserId from this object, so Init must run before the
            // view appears.
            GlobalInitData = App.GlobalInitData;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The load is awaited before the tap command is assigned, so on first appearance the
            // command is null until loading ends. Each later appearance replaces it with a new
            // instance.
            await GetAnnouncements();

            AnnouncementTapCommand = new Command(OnAnnouncementTapped);
        }

        async Task GetAnnouncements(bool refresh = false)
        {
            IsBusy = true;
            // Clearing the message first keeps an earlier failure from showing after a successful
            // load.
            AnnouncementsError = "";
            try
            {
                var userId = GlobalInitData.CurrentUserId;
                // With an empty user id nothing is loaded and no error is set, so Announcements
                // keeps its previous value.
                if (!String.IsNullOrEmpty(userId))
                {
                    // The cache key is per user. ExecuteRefreshCommand passes refresh as true,
                    // while the appearing path passes false.
                    var announcements = await _cacheHelper.GetAnnouncements("announcements_" + userId, userId, refresh);
                    var mapped = Mapper.Map<List<AnnouncementModel>>(announcements);
                    if (mapped != null && mapped.Count > 0)
                    {
                        // Priority items come first, with true sorting before false, and newer
                        // start dates come next. For example, a priority item from last month
                        // precedes a non-priority item from today.
                        Announcements = mapped.OrderByDescending(x => x.IsPriority).ThenByDescending(x => x.AnnouncementStartDate).ToList();
                    }
                    else
                    {
                        // A null or empty result shows this message but leaves the previously
                        // loaded list in place.
                        AnnouncementsError = "No Announcements Available";
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var appHttpException = ex as AppHttpException;
                    if (appHttpException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The callback clears IsBusy before retrying, because the retry sets it
                        // true again. It keeps the same refresh flag.
                        Action authorisationFaliureFunc = (async () =>
                        {
                            IsBusy = false;
                            await GetAnnouncements(refresh);
                        });

                        var refreshResult = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpException.HttpHeaderList, this, authorisationFaliureFunc);

                        // On success IsBusy is left true here, and the callback resets it when the
                        // retry starts.
                        if (refreshResult)
                            return;
                    }
                }

                // This is reached by any other exception, and also by an Unauthorized response
                // when the service returns false.
                AnnouncementsError = "An error occured while obtaining announcements";
            }
            IsBusy = false;
        }

        public async Task ExecuteRefreshCommand()
        {
            // This prevents a second load from overlapping one that is already running.
            if (IsBusy)
                return;

            await GetAnnouncements(true);
        }

        public void OnAnnouncementTapped(object obj)
        {
            if (IsBusy)
                return;

            // A parameter that is not an AnnouncementModel is ignored.
            var item = obj as AnnouncementModel;
            if (item != null)
            {
                CoreMethods.PushPageModel<AnnouncementDetailPageModel>(item, false, true);
            }
        }
    }
}
