/*
 * Loads and shows the details of one announcement. Init stores the announcement passed in during
 * navigation and the app's global init data. Each time the view appears, and on the refresh
 * command, the page model asks the cache helper for details keyed by the current user id and
 * announcement id, then maps the result and shows the first entry. The view binds to the busy
 * flag, the availability flag and the error text. When the web API returns 401, the token expiry
 * service gets an action that retries the load.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core.Exceptions;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.Model.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class AnnouncementDetailPageModel : FreshBasePageModel
    {
        private GlobalInitData _globalInitData;


        public GlobalInitData GlobalInitData
        {
            get => _globalInitData;
            set
            {
                if (Equals(_globalInitData, value))
                {
                    return;
                }

                _globalInitData = value;
                RaisePropertyChanged("GlobalInitData");
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }
        private ICommand __RefreshCommand;
        /// <summary>
        /// The setter raises change notifications for both this property and the public
        /// RefreshCommand, so bindings see the command once it is created on first read.
        /// </summary>
        private ICommand _RefreshCommand
        {
            get => __RefreshCommand;
            set
            {
                if (Equals(__RefreshCommand, value))
                {
                    return;
                }

                __RefreshCommand = value;
                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged(nameof(_RefreshCommand));
            }
        }

        /// <summary>
        /// The command is built on the first read and reused after that; it runs
        /// ExecuteRefreshCommand.
        /// </summary>
        public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () =>
        {
            await ExecuteRefreshCommand();
        }));

        private AnnouncementModel _Announcement;
        /// <summary>
        /// Holds the item handed to Init; its AnnounceId is part of both the cache key and the
        /// detail request.
        /// </summary>
        private AnnouncementModel Announcement
        {
            get => _Announcement;
            set
            {
                if (Equals(_Announcement, value))
                {
                    return;
                }

                _Announcement = value;
                RaisePropertyChanged("Announcement");
            }
        }

        private AnnouncementModel _AnnouncementDetail;
        public AnnouncementModel AnnouncementDetail
        {
            get => _AnnouncementDetail;
            set
            {
                if (Equals(_AnnouncementDetail, value))
                {
                    return;
                }

                _AnnouncementDetail = value;
                RaisePropertyChanged("AnnouncementDetail");
            }
        }

        /// <summary>
        /// Set to true only after the mapping yields at least one item. It is set to false on an
        /// empty result or an error, and left unchanged when there is no current user id.
        /// </summary>
        private bool _AnnouncementDetailAvail;

        public bool AnnouncementDetailAvail
        {
            get => _AnnouncementDetailAvail;
            set
            {
                if (_AnnouncementDetailAvail == value)
                    return;

                _AnnouncementDetailAvail = value;
                RaisePropertyChanged(nameof(AnnouncementDetailAvail));
            }
        }


        private string _AnnouncementDetailError;

        public string AnnouncementDetailError
        {
            get { return _AnnouncementDetailError; }
            set
            {
                // The ordinal comparison means a notification is raised only when the text really
                // changes; null and an empty string count as different values.
                if(string.Equals(_AnnouncementDetailError,value, StringComparison.Ordinal))
                    return;

                _AnnouncementDetailError = value;
                RaisePropertyChanged("AnnouncementDetailError");
            }
        }


        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;


        public AnnouncementDetailPageModel(ILocalDbStorage localDb,ICacheHelper cacheHelper,ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;

        }
        /// <summary>
        /// Init runs before the view appears, so Announcement and GlobalInitData are set before the
        /// first load.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            GlobalInitData = App.GlobalInitData;
            Announcement= initData as AnnouncementModel;


        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

           // The load starts without being awaited, so ViewIsAppearing returns while the load
           // runs; IsBusy shows its progress.
           GetAnnouncementDetail(false);
           
        }

        private async Task GetAnnouncementDetail(bool refresh=false)
        {
            // Clearing the error before each load keeps an old message from showing beside fresh
            // data.
            IsBusy = true;
            AnnouncementDetailError = "";

            try
            {
                var studentId = GlobalInitData.CurrentUserId;
                // With an empty user id nothing is requested; the method just clears IsBusy at the
                // end.
                if (!string.IsNullOrEmpty(studentId))
                {
                    // The key joins the user id and the announcement id. For example, user 42 and
                    // announcement 7 give announcement_detail_42_7. The refresh flag is true only
                    // when the call comes from ExecuteRefreshCommand.
                    var announcementDetailResult = await _cacheHelper.GetAnnouncementDetail($"announcement_detail_{studentId}_{Announcement.AnnounceId}", studentId, Announcement.AnnounceId, refresh);
                
                    var localAnnouncementDetails = Mapper.Map<List<AnnouncementModel>>(announcementDetailResult);


                        if (localAnnouncementDetails != null && localAnnouncementDetails.Count > 0)
                        {
                            AnnouncementDetail = localAnnouncementDetails[0];
                            AnnouncementDetailAvail = true;

                        }
                        else
                        {
                            AnnouncementDetailError = "No Announcement Details Found";
                            AnnouncementDetailAvail = false;
                        }
                }
            }
            catch (Exception ex)
            {
               
                // Only an AppHttpException with status 401 goes to the token expiry service. Every
                // other failure goes straight to the generic message.
                if (ex is AppHttpException)
                {
                    var appHttpException = ex as AppHttpException;
                    if (appHttpException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry action clears IsBusy first so that the repeated call can
                        // start. It keeps the original refresh flag.
                        Action action = async () =>
                        {
                            IsBusy = false;
                            await GetAnnouncementDetail(refresh);
                        };
                        var handled =
                            await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpException.HttpHeaderList,
                                this, action);
                        // On the handled path the method returns with IsBusy still true; the retry
                        // action clears it when it runs.
                        if (handled)
                        {
                            return;
                        }

                    }


                }
                // Reached for any non-401 failure, and also for a 401 that the service did not
                // handle.
                AnnouncementDetailError = "An error occured while obtaining announcement details";
                AnnouncementDetailAvail = false;


               
            }

            IsBusy = false;
        }

        public async Task ExecuteRefreshCommand()
        {
            // Skips the refresh while a load is in progress, so loads do not overlap.
            if (IsBusy) return;
            await GetAnnouncementDetail(true);
        }
    }
}
