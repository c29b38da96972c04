/*
 * Backs a page that lists app and link entries. Each time the view appears, it loads entries
 * through the cache helper for the current platform, maps them to LinkModel items and exposes them
 * with bindable busy, emptiness and error state. The refresh command reloads with refresh set to
 * true. On an HTTP 401 it hands the response headers and a retry action to the token expiry
 * service. Tapping an item opens its URL in the external browser, and a display-change handler
 * sets extra padding on iOS 11 and later in portrait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FreshMvvm;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using AutoMapper;

namespace FenraLix.Features
{
    /// <summary>
    /// Useful Apps Links Page Model
    /// </summary>
    public class UsefulAppsLinksPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Gets the cache helper.
        /// </summary>
        /// <value>The cache helper.</value>
        private readonly ICacheHelper _cacheHelper;

        /// <summary>
        /// Gets the token expiry handling service.
        /// </summary>
        /// <value>The token expiry handling service.</value>
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        /// <summary>
        /// Gets or sets the global init data.
        /// </summary>
        /// <value>The global init data.</value>
        private GlobalInitData globalInitData;
        /// <summary>
        /// Like the other setters here, it raises a change only when the new value differs, so
        /// bindings are not refreshed needlessly.
        /// </summary>
        public GlobalInitData GlobalInitData
        {
            get { return globalInitData; }
            set
            {
                if (Equals(globalInitData, value))
                    return;
                globalInitData = value;
                RaisePropertyChanged();
            }
        }

        private bool _showExtraPadding;
        public bool ShowExtraPadding
        {
            get => _showExtraPadding;
            private set
            {
                if (_showExtraPadding == value)
                    return;
                _showExtraPadding = value;
                RaisePropertyChanged();
            }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy == value)
                    return;
                isBusy = value;
                RaisePropertyChanged();
            }
        }

        private List<LinkModel> appsLinks;
        /// <summary>
        /// Gets or sets the apps links.
        /// </summary>
        /// <value>The apps links.</value>
        public List<LinkModel> AppsLinks
        {
            get => appsLinks;
            set
            {
                if (Equals(appsLinks, value))
                    return;
                appsLinks = value;
                // ItemsAvail is computed from AppsLinks and has no setter of its own, so replacing
                // the list is the only place its change gets raised.
                RaisePropertyChanged(nameof(ItemsAvail));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:FenraLix.Features.UsefulAppsLinksPageModel"/> items avail
        /// </summary>
        /// <value><c>true</c> if items avail; otherwise, <c>false</c>.</value>
        public bool ItemsAvail => AppsLinks != null && AppsLinks.Count > 0;

        private string _appsLinksError;
        /// <summary>
        /// Gets or sets the apps links error.
        /// </summary>
        /// <value>The apps links error.</value>
        public string AppsLinksError
        {
            get => _appsLinksError;
            set
            {
                // The comparison is ordinal, and null and "" count as different, so clearing a
                // null error to "" still raises a change.
                if (string.Equals(_appsLinksError, value, StringComparison.Ordinal))
                    return;
                _appsLinksError = value;
                RaisePropertyChanged();
            }
        }

        private LinkModel selectedItem;
        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public LinkModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                    return;
                selectedItem = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:FenraLix.Features.UsefulAppsLinksPageModel"/> class.
        /// </summary>
        public UsefulAppsLinksPageModel(ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
            // The padding flag is set only from this handler, so it stays false until the first
            // display change arrives.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
        }

        public Command RefreshCommand
        {
            get
            {
                // Passing true lets the cache helper know this is an explicit reload rather than a
                // normal appearance load.
                return new Command(async () => await LoadData(true));
            }
        }

        public Command ItemTapCommand
        {
            get
            {
                return new Command<object>(async (item) =>
                {
                    SelectedItem = item as LinkModel;
                    // RelativeOrAbsolute also accepts relative strings, and if parsing fails the
                    // tap does nothing further.
                    if (Uri.TryCreate(SelectedItem.Url, UriKind.RelativeOrAbsolute, out var uri))
                    {
                        await uri.TryOpenBrowser(BrowserLaunchMode.External);
                    }
                });
            }
        }

        /// <summary>
        /// Init the specified initData.
        /// </summary>
        /// <param name="initData">Init data.</param>
        public override void Init(object initData)
        {
            base.Init(initData);
            // LoadData reads the logged-in user from this app-wide data.
            GlobalInitData = App.GlobalInitData;
        }


        /// <summary>
        /// Views the is appearing.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Every appearance starts a load, but the IsBusy guard in LoadData drops it if one is
            // already running.
            await LoadData();
        }

        /// <summary>
        /// Loads the apps links async.
        /// </summary>
        /// <param name="refresh">If set to <c>true</c> refresh.</param>
        public async Task LoadData(bool refresh = false)
        {
            // IsBusy doubles as a re-entrancy guard. For example, a refresh issued during the
            // first load returns immediately without fetching.
            if (IsBusy)
                return;
            IsBusy = true;
            // Clears any earlier message so a successful reload hides it.
            AppsLinksError = "";

            try
            {
                string username = GlobalInitData.LoggedInUser.UserPrincipalName;
                // An empty user name skips the fetch, leaving AppsLinks unchanged and no error
                // shown.
                if (!string.IsNullOrEmpty(username))
                {
                    // The call passes a fixed key, the platform name (for example "iOS" or
                    // "Android") and the refresh flag.
                    List<Model.Models.LinksDataModel> appsLinksmodel = await _cacheHelper.GetUsefulAppsLinksData("useful_appslinks", DeviceInfo.Platform.ToString(), refresh);
                    AppsLinks = Mapper.Map<List<LinkModel>>(appsLinksmodel);
                }
            } catch(Exception e)
            {
                // Only an AppHttpException carrying 401 goes to the token service. Every other
                // failure falls through to the error message.
                if(e is AppHttpException appHttpEx && appHttpEx.StatusCode == HttpStatusCode.Unauthorized)
                {
                    //Retry loading
                    var retryAction = new Action(async () =>
                    {
                        // The retry must clear IsBusy first, because the outer call returned while
                        // it was still true, and the guard at the top would otherwise drop the
                        // retry.
                        IsBusy = false;
                        await LoadData(refresh);
                    });
                    var refreshInitiated = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpEx.HttpHeaderList, this, retryAction);
                    // Returning here keeps IsBusy true until the retry runs, so the busy indicator
                    // stays on and other loads are blocked.
                    if (refreshInitiated)
                        return;
                }

                // This is reached for non-401 errors and for a 401 the token service did not act
                // on.
                AppsLinksError = "An error occured while obtaining useful Apps and Links";
            }

            // Reached after success or after an error has been shown. The 401 retry path skips it.
            IsBusy = false;
        }

        #region events
        private void DeviceDisplay_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // https://developer.apple.com/design/human-interface-guidelines/ios/app-architecture/adaptivity-and-layout/
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Keeps only the major version, so "14.4" becomes "14" and "11" stays "11".
                var versionString = DeviceInfo.VersionString.Contains('.') ? DeviceInfo.VersionString.Split('.')[0] : DeviceInfo.VersionString;
                // If parsing fails, the value is 0, which turns the padding off.
                int.TryParse(versionString, out int iosVersionPart);
                // For example, version 13 in portrait gives true and in landscape gives false. On
                // other platforms the flag is never changed.
                ShowExtraPadding = iosVersionPart >= 11 && e.DisplayInfo.Orientation == DisplayOrientation.Portrait
                    ;
            }
        }
        #endregion
    }
}
