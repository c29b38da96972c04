/*
 * Page model for the More menu. It loads the app's menu pages, filters them for the current user,
 * and routes a tapped item either to logout or to its page. Init copies the user's cohort flag and
 * on-campus status from the global init data. ViewIsAppearing loads menu items when the list is
 * empty, then wires up the tap command. GetMenuItems builds a per-user, per-campus cache key, maps
 * the cached entities to AppPageModel, drops the hidden and restricted items, and publishes the
 * result. IsBusy is shared across loading, refresh and taps so that taps and refreshes are ignored
 * while a load runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FreshMvvm;
using Syncfusion.DataSource.Extensions;
using FenraLix.Core.Exceptions;
using FenraLix.Core.Util;
using FenraLix.Enums;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.NavigationContainers
{
    public class MorePageModel : FreshBasePageModel
    {
        /// <summary>
        /// Starts as the name of StudentEnrolmentType.L until Init copies the user's own flag.
        /// </summary>
        private string _studentCohortFlag = StudentEnrolmentType.L.ToString();
        /// <summary>
        /// Defaults to true until Init copies the logged-in user's status.
        /// </summary>
        private bool _onCampusStatus = true;
        private bool _isBusy;
        private ObservableCollection<AppPageModel> _menuItems = new ObservableCollection<AppPageModel>();
        private ICommand __RefreshCommand;
        private bool _menuItemsAvail;
        private string _menuError;
        private ICommand _menuItemTapCommand;
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;
        private GlobalInitData _globalInitData;
        private string _errorMessage;

        public MorePageModel(
            ILocalDbStorage localDb,
            ICacheHelper cacheHelper,
            ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        /// <summary>
        /// Raises a change only on a real change, so setting the same value twice does not notify
        /// bindings.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;

                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Backing for the lazily created refresh command; a change notifies both the public and
        /// the private names.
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
        /// Created on first read and reused after that. Executing it runs a forced reload through
        /// ExecuteRefreshCommand.
        /// </summary>
        public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        public string StudentCohortFlag
        {
            get => _studentCohortFlag;
            set
            {
                if (string.Equals(_studentCohortFlag, value, StringComparison.Ordinal))
                {
                    return;
                }

                _studentCohortFlag = value;

                RaisePropertyChanged(nameof(StudentCohortFlag));
            }
        }

        public bool OnCampusStatus
        {
            get => _onCampusStatus;
            set
            {
                if (_onCampusStatus == value)
                {
                    return;
                }

                _onCampusStatus = value;

                RaisePropertyChanged(nameof(OnCampusStatus));
            }
        }

        public ObservableCollection<AppPageModel> MenuItems
        {
            get => _menuItems;
            set
            {
                if (Equals(_menuItems, value))
                {
                    return;
                }
                _menuItems = value;
                RaisePropertyChanged(nameof(MenuItems));
            }
        }

        public bool MenuItemsAvail
        {
            get => _menuItemsAvail;
            set
            {
                if (_menuItemsAvail == value)
                {
                    return;
                }

                _menuItemsAvail = value;

                RaisePropertyChanged(nameof(MenuItemsAvail));
            }
        }

        public string MenuError
        {
            get => _menuError;
            set
            {
                if (string.Equals(_menuError, value, StringComparison.Ordinal))
                {
                    return;
                }

                _menuError = value;

                RaisePropertyChanged(nameof(MenuError));
            }
        }

        public ICommand MenuItemTapCommand
        {
            get => _menuItemTapCommand;
            set
            {
                if (Equals(_menuItemTapCommand, value))
                {
                    return;
                }

                _menuItemTapCommand = value;
                RaisePropertyChanged(nameof(MenuItemTapCommand));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errorMessage = value;

                RaisePropertyChanged(nameof(ErrorMessage));

            }
        }

        /// <summary>
        /// Falls back to App.GlobalInitData when no init data is passed. The user's flags are
        /// copied only when a logged-in user exists, so otherwise the defaults above stay in place.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            this._globalInitData = (GlobalInitData)(initData ?? App.GlobalInitData);
            if (this._globalInitData != null && this._globalInitData.LoggedInUser != null)
            {
                this.StudentCohortFlag = this._globalInitData.LoggedInUser.StudentCohortFlag;
                this.OnCampusStatus = this._globalInitData.LoggedInUser.OnCampusStatus;
            }
        }

        /// <summary>
        /// Loads menu items only when the list is still empty, so returning to the page does not
        /// reload. The tap command is assigned after loading, so taps are not wired until the first
        /// load finishes.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            if (!this.MenuItems.Any())
            {
                await this.GetMenuItems();
            }

            this.MenuItemTapCommand = new Command(this.OnMenuItemTapped);
        }

        /// <summary>
        /// Passing refresh as true is the only difference between a manual refresh and the first
        /// load.
        /// </summary>
        private async Task GetMenuItems(bool refresh = false)
        {
            IsBusy = true;
            this.MenuError = "";
            try
            {
                // True unless the cohort flag is the name of StudentEnrolmentType.U and a
                // logged-in user exists whose OnCampusStatus is false. For example, with cohort U
                // and OnCampusStatus false the value is false.
                var onCampus = !this.StudentCohortFlag.Equals(StudentEnrolmentType.U.ToString()) ||
                               (App.GlobalInitData.LoggedInUser == null || App.GlobalInitData.LoggedInUser.OnCampusStatus);
                string userId = App.GlobalInitData?.CurrentUserId;
                string username = App.GlobalInitData?.LoggedInUser?.Username;
                // Because bool prints as True or False, the key looks like
                // "app_pages_False_{userId}". This keeps separate cache entries per user and per
                // campus status.
                var cacheName = $"app_pages_{onCampus}_{userId}";
                var entities = await this._cacheHelper.GetAppPages(cacheName, onCampus, username, refresh);
                // AutoMapper turns the cached entities into AppPageModel items; an empty or null
                // result falls to the error branch below.
                var mapped = Mapper.Map<List<AppPageModel>>(entities);

                if (mapped != null && mapped.Count > 0)
                {
                    // Items in the "Hidden" group are never shown, whatever the user's cohort.
                    mapped.RemoveAll(x => x.GroupName == "Hidden");

                    // At this point we need to remove all the student access items if the person isn't a student
                    if (!StudentCohortFlag.Equals(StudentEnrolmentType.U.ToString()))
                    {
                        mapped.RemoveAll(x => x.Id == "AS");
                    }

                    // Replaces the whole collection instead of editing it in place, so the list
                    // binding receives one change notification.
                    MenuItems = mapped.ToObservableCollection();
                    MenuItemsAvail = true;
                }
                else
                {
                    MenuError = "An error occured obtaining menu items";
                    MenuItemsAvail = false;
                }
            }
            catch (Exception exc)
            {
                // Only an HTTP 401 gets special handling; every other failure, and any 401 the
                // token handler declines, falls through to the generic error below.
                if (exc is AppHttpException)
                {
                    var httpExc = exc as AppHttpException;

                    if (httpExc.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry clears IsBusy and then reloads with the same refresh flag, so
                        // a reload after the token is renewed repeats the original request.
                        Action actionOnRetry = new Action(async () =>
                        {
                            IsBusy = false;
                            await GetMenuItems(refresh);
                        });

                        var wasTokenError = await this._tokenExpiryHandlingService.HandleChallengeFromWebApi(httpExc.HttpHeaderList, this, actionOnRetry);
                        if (wasTokenError)
                        {
                            // Returns before the IsBusy reset at the end, so the page stays busy
                            // until the retry action runs.
                            return;
                        }
                    }
                }

                MenuError = "An error occured while obtaining menu items";
                MenuItemsAvail = false;
            }

            // Reached after both success and handled errors, ending the busy state.
            IsBusy = false;
        }

        /// <summary>
        /// Ignored while a load is running, so repeated pulls do not start overlapping loads.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
            {
                return;
            }

            await GetMenuItems(true);

        }

        /// <summary>
        /// Taps are ignored while loading, and any exception from the cast, logout or navigation is
        /// logged to App Center and not rethrown.
        /// </summary>
        public async void OnMenuItemTapped(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                var menuItemTapped = (AppPageModel)obj;
                if (menuItemTapped != null)
                {
                    // The "LO" item logs out instead of navigating, and returns so no page is
                    // opened afterward.
                    if (!string.IsNullOrEmpty(menuItemTapped.Id) && menuItemTapped.Id.Equals("LO"))
                    {
                        await PageDirector.Logout(this, this._localDatabase, true, false);
                        return;
                    }

                    // Every other item goes to PageDirector with the init data captured in Init.
                    PageDirector.DirectToPage(menuItemTapped, this, this._globalInitData);
                }
            }
            catch (Exception exe)
            {
                AppCenterLogging.TrackError(exe);
            }
        }
    }
}
