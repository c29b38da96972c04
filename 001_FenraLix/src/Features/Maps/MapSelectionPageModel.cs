/*
 * Backs a page that lists campuses and opens maps for them. When the view appears, GetCampuses
 * gets campus data from the cache helper and maps it with AutoMapper into LocationModel objects.
 * It keeps in Campuses only those with nonzero coordinates, and sets MapsError and HasError when
 * none remain. The IsBusy flag is shared by the load, the refresh command and the retry path, so a
 * second load does not start while one is running. The open commands take a campus as their
 * parameter and either push a map page, push a PDF page or launch the external browser.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using FreshMvvm;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features.Maps
{
    public class MapSelectionPageModel : FreshBasePageModel
    {
        #region Properties
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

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
                RaisePropertyChanged();
            }
        }

        private bool _isBusy;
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
                RaisePropertyChanged();
            }
        }

        private ICommand _refreshCommandValue;
        private ICommand _refreshCommand
        {
            get => _refreshCommandValue;
            set
            {
                if (Equals(_refreshCommandValue, value))
                {
                    return;
                }
                _refreshCommandValue = value;
                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Created on first read and kept in _refreshCommand, whose setter raises change notices
        /// for both property names.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        private List<LocationModel> _campuses;
        public List<LocationModel> Campuses
        {
            get => _campuses;
            set
            {
                if (Equals(_campuses, value))
                {
                    return;
                }
                _campuses = value;
                RaisePropertyChanged();
            }
        }

        private string _mapsError;
        public string MapsError
        {
            get => _mapsError;
            set
            {
                if (string.Equals(_mapsError, value, StringComparison.Ordinal))
                {
                    return;
                }
                _mapsError = value;
                RaisePropertyChanged();
            }
        }

        private bool _hasError;
        public bool HasError
        {
            get => _hasError;
            set
            {
                if (_hasError == value)
                {
                    return;
                }
                _hasError = value;
                RaisePropertyChanged();
            }
        }

        #endregion
        public MapSelectionPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // The shared init data is read from the App-level value when the page model is
            // initialised, not from initData.
            GlobalInitData = App.GlobalInitData;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await GetCampuses();
            // Clears the busy flag once the load returns, which includes the case where
            // GetCampuses returned early after handing a challenge to the token service.
            IsBusy = false;
        }

        /// <summary>
        /// The refresh flag is passed to the cache helper: appearing the view passes false, the
        /// refresh command passes true.
        /// </summary>
        async Task GetCampuses(bool refresh = false)
        {
            // Returning while busy stops overlapping loads, which is why the retry action clears
            // IsBusy before it calls back in.
            if (IsBusy)
                return;

            IsBusy = true;
            MapsError = "";
            HasError = false;
            try
            {
                List<LocationDataModel> campusesData = await _cacheHelper.GetAllCampuses("all_cmapus_maps", refresh);
                List<LocationModel> campusModels = Mapper.Map<List<LocationModel>>(campusesData);
                if (campusModels != null && campusModels.Count > 0)
                {
                    // Entries with a zero longitude or latitude are dropped; for example, a campus
                    // at longitude 0 and latitude 52.1 is excluded. A null or empty mapped list
                    // leaves Campuses as it was.
                    Campuses = campusModels.Where(campus => campus.Longitude != 0 && campus.Latitude != 0).ToList();
                }
            }
            catch (Exception ex)
            {
                // Only a 401 AppHttpException goes to the token service; any other exception falls
                // through to the empty-list check below.
                if (ex is AppHttpException && (ex as AppHttpException).StatusCode == HttpStatusCode.Unauthorized)
                {
                    var appException = ex as AppHttpException;
                    Action retryAction = async () =>
                    {
                        IsBusy = false;
                        await GetCampuses(refresh);
                    };
                    var challenge = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appException.HttpHeaderList, this, retryAction);
                    // When the service reports it handled the challenge, the method returns with
                    // IsBusy still true, and the retry action resets it before reloading.
                    if (challenge)
                    {
                        return;
                    }
                }
            }
            // Reached after success or after an unhandled failure. The error shows only when no
            // campus with coordinates is held, so campuses kept from an earlier load hide it.
            if (Campuses == null || Campuses.Count == 0)
            {
                MapsError = "An error occured loading map data";
                HasError = true;
            }
            IsBusy = false;
        }

        public Command OpenMapCommand
        {
            get
            {
                // The command parameter is passed unchanged as init data to MapsPageModel.
                return new Command(async (campus) =>
                {
                    await CoreMethods.PushPageModel<MapsPageModel>(campus);
                });
            }
        }

        public Command OpenAccessMapCommand
        {
            get
            {
                return new Command(async (campus) =>
                {
                    // The parameter is cast to LocationModel, so any other type throws. A null
                    // LocationUrls list or a missing ACCESSMAP entry leaves the command doing
                    // nothing.
                    LocationUrlModel accessMap = ((LocationModel)campus).LocationUrls?.FirstOrDefault(loc => loc.UrlTypeCode == "ACCESSMAP");
                    if (accessMap != null)
                    {
                        await CoreMethods.PushPageModel<MapsPdfPageModel>(accessMap);
                    }
                });
            }
        }

        public Command OpenFloorPlansCommand
        {
            get
            {
                return new Command(async (campus) =>
                {
                    var floorPlanUrl = ((LocationModel)campus).LocationUrls?.FirstOrDefault(loc => loc.UrlTypeCode == "FLOORPLAN");
                    // Opens the first FLOORPLAN URL outside the app; a missing entry or a null Url
                    // does nothing.
                    if (floorPlanUrl != null && floorPlanUrl.Url != null)
                    {
                        await BrowserActions.TryOpenBrowser(floorPlanUrl.Url, BrowserLaunchMode.External);
                    }
                });
            }
        }

        public async Task ExecuteRefreshCommand()
        {

            // The same busy check as in GetCampuses, made before forcing a refresh.
            if (IsBusy)
                return;

            await GetCampuses(true);
        }
    }
}
