/*
 * Drives a page that shows one place on a map. Init stores whichever of a class, a campus security
 * location or a plain location it is given, and each time the view appears LoadMapData turns that
 * item into a marker and a map centre. A class is resolved to a location through the cache helper
 * by its campus and building; a security office's coordinates are parsed from a comma-separated
 * string; a plain location already carries its coordinates. Visibility flags and an error message
 * tell the view what to show, and an unauthorized web error is passed to the token expiry service
 * with a callback that retries the whole load.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using FreshMvvm;
using FenraLix.Core.Exceptions;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Syncfusion.SfMaps.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenraLix.Features
{
    /// <summary>
    /// Every bindable property uses the same setter pattern: it returns early when the value is
    /// unchanged, so PropertyChanged is raised only on a real change.
    /// </summary>
    public class MapsPageModel : FreshBasePageModel
    {
        public GlobalInitData GlobalInitData
        {
            get { return _globalInitData; }
            set
            {
                if (Equals(_globalInitData, value))
                {
                    return;
                }

                _globalInitData = value;
                RaisePropertyChanged($"GlobalInitData");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                RaisePropertyChanged($"IsBusy");
            }
        }

        public ClassModel ClassData
        {
            get { return _classData; }
            set
            {
                if (Equals(_classData, value))
                {
                    return;
                }

                _classData = value;
                RaisePropertyChanged($"ClassData");
            }
        }

        public CampusSecurityLocationModel CampusSecurityData
        {
            get { return _campusSecurityData; }
            set
            {
                if (Equals(_campusSecurityData, value))
                {
                    return;
                }

                _campusSecurityData = value;
                RaisePropertyChanged($"CampusSecurityData");
            }
        }

        public LocationModel LocationData
        {
            get { return _locationData; }
            set
            {
                if (Equals(_locationData, value))
                {
                    return;
                }

                _locationData = value;
                RaisePropertyChanged($"LocationData");
            }
        }

        /// <summary>
        /// Point is compared by value here, so centring again on the same coordinates raises no
        /// notification.
        /// </summary>
        public Point MapCentreCoordinates
        {
            get { return _mapCentreCoordinates; }
            set
            {
                if (_mapCentreCoordinates == value)
                {
                    return;
                }
                
                _mapCentreCoordinates = value;
                RaisePropertyChanged($"MapCentreCoordinates");
            }
        }

        public MapMarker MapMarker
        {
            get { return _mapMarker; }
            set
            {
                if (Equals(_mapMarker, value))
                {
                    return;
                }

                _mapMarker = value;
                RaisePropertyChanged($"MapMarker");
            }
        }

        public bool IsMapVisible
        {
            get { return _isMapVisible; }
            set
            {
                if (_isMapVisible == value)
                {
                    return;
                }

                _isMapVisible = value;
                RaisePropertyChanged($"IsMapVisible");
            }
        }

        public bool IsClassVisible
        {
            get { return _isClassVisible; }
            set
            {
                if (_isClassVisible == value)
                {
                    return;
                }

                _isClassVisible = value;
                RaisePropertyChanged($"IsClassVisible");
            }
        }

        public bool IsSecurityOfficeVisible
        {
            get { return _isSecurityOfficeVisible; }
            set
            {
                if (_isSecurityOfficeVisible == value)
                {
                    return;
                }

                _isSecurityOfficeVisible = value;
                RaisePropertyChanged($"IsSecurityOfficeVisible");
            }
        }

        /// <summary>
        /// An empty string means no error; for classes, LoadMapData derives IsMapVisible from
        /// whether this is empty.
        /// </summary>
        public string MapError
        {
            get { return _mapError; }
            set
            {
                if (string.Equals(_mapError, value, StringComparison.Ordinal))
                {
                    return;
                }

                _mapError = value;
                RaisePropertyChanged($"MapError");
            }
        }
        
        /// <summary>
        /// These are injected through the constructor; only the cache helper and the token expiry
        /// service are used in this class.
        /// </summary>
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public MapsPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Copied from the static App value so the page can bind to it.
            GlobalInitData = App.GlobalInitData;

            // The checks run in order and at most one of the three data fields is set; any other
            // initData leaves all three null, so LoadMapData then does nothing.
            if (initData is ClassModel)
            {
                ClassData = initData as ClassModel;
            }
            else if (initData is CampusSecurityLocationModel)
            {
                CampusSecurityData = initData as CampusSecurityLocationModel;
            }
            else if (initData is LocationModel)
            {
                LocationData = initData as LocationModel;
            }
        }

        /// <summary>
        /// Runs on every appearance, so the map is rebuilt each time the page comes back into view;
        /// LoadMapData catches its own exceptions.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            await LoadMapData();
        }

        private async Task LoadMapData()
        {
            try
            {
                // Class Location Supplied
                if (ClassData != null)
                {
                    // Set before the lookup so the class details still show when no location is
                    // found.
                    IsClassVisible = true;
                    LocationModel finalLocationData = null;

                    // Both campus and building are needed; if either is missing, finalLocationData
                    // stays null and the error message below is shown.
                    if (!string.IsNullOrEmpty(ClassData.CampusStr) && !string.IsNullOrEmpty(ClassData.BuildingStr))
                    {
                        var cacheSiteData = await _cacheHelper.GetLocation(ClassData.CampusStr, ClassData.BuildingStr, false);
                        // The cached site data is mapped to a LocationModel; a null result leaves
                        // the map hidden.
                        finalLocationData = Mapper.Map<LocationModel>(cacheSiteData);
                        if (finalLocationData != null)
                        {
                            InitialiseLocationMarker(finalLocationData.GpsCoordinates, finalLocationData.Name);
                            IsMapVisible = true;
                        }
                    }

                    // Example: no location found gives the message and IsMapVisible false; a found
                    // location gives "" and true, which matches the flag already set above.
                    MapError = (finalLocationData == null) ? "Map Unavailable - this class has no location available" : "";
                    IsMapVisible = string.IsNullOrEmpty(MapError);
                }
                // Campus Security Location Supplied
                else if (CampusSecurityData != null)
                {
                    IsSecurityOfficeVisible = true;
                    // GPSCoords is read as "latitude,longitude", e.g. "51.5,-0.12" becomes
                    // Point(51.5, -0.12). Invariant culture keeps '.' as the decimal separator
                    // whatever the device locale. A malformed value throws and ends in the generic
                    // error below.
                    string[] gpsSplit = CampusSecurityData.GPSCoords.Split(',');
                    Point gpsCoords = new Point(Convert.ToDouble(gpsSplit[0], CultureInfo.InvariantCulture), Convert.ToDouble(gpsSplit[1], CultureInfo.InvariantCulture));
                    InitialiseLocationMarker(gpsCoords, CampusSecurityData.LocationLine1);
                    IsMapVisible = true;
                }
                // Map Location Supplied
                else if (LocationData != null)
                {
                    // The location already holds a Point, so no parsing is needed.
                    InitialiseLocationMarker(LocationData.GpsCoordinates, LocationData.Name);
                    IsMapVisible = true;
                }
            }
            catch (Exception e)
            {
                // Only a 401 from the web API is routed to the token service; every other
                // exception goes straight to the generic error.
                if (e is AppHttpException && ((AppHttpException)e).StatusCode == HttpStatusCode.Unauthorized)
                {
                    var appHttpException = e as AppHttpException;
                    // The retry callback clears IsBusy and reruns the whole load from the start,
                    // so a retry that fails again passes back through this catch.
                    Action action = async () =>
                    {
                        IsBusy = false;
                        await LoadMapData();
                    };
                    
                    // The service gets the response headers, this page model and the retry
                    // callback.
                    var challengedHandled = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpException.HttpHeaderList, this, action);
                    // When the service handles the challenge, no error is shown here; otherwise
                    // the method falls through to the generic message.
                    if (challengedHandled)
                    {
                        return;
                    }
                }

                // Hiding the map leaves only the message visible.
                MapError = "An error occured loading the map";
                IsMapVisible = false;
            }
        }
        
        /// <summary>
        /// Initialises a location marker on the map to point to the passed location
        /// </summary>
        /// <param name="markerPoint"></param>
        /// <param name="markerDescription"></param>
        private void InitialiseLocationMarker(Point markerPoint, string markerDescription)
        {
            // Point X is treated as latitude and Y as longitude; the marker takes them as strings
            // produced with the invariant culture.
            MapMarker = new MapMarker
            {
                Latitude = markerPoint.X.ToString(CultureInfo.InvariantCulture),
                Longitude = markerPoint.Y.ToString(CultureInfo.InvariantCulture),
                Label = markerDescription
            };

            // Centring on the marker's own point makes the map open on the marker.
            MapCentreCoordinates = markerPoint;
        }

        #region Commands

        /// <summary>
        /// Opens the device map app
        /// </summary>
        public Command GetDirectionsCommand
        {
            // A new Command is built on each read of the property.
            get { return new Command(async () => {
                // Without a visible map there is no marker to navigate to, so the tap is ignored.
                if (!IsMapVisible)
                {
                    return;
                }
                
                // Uses X as latitude and Y as longitude, the same order the marker uses.
                Location location = new Location(MapCentreCoordinates.X, MapCentreCoordinates.Y);
                // The marker's label becomes the destination name shown in the device map app.
                MapLaunchOptions options = new MapLaunchOptions
                {
                    Name = MapMarker.Label,
                    NavigationMode = NavigationMode.Default
                };

                await Map.OpenAsync(location, options);
            }); }
        }

        public Command OpenOsmCopyrightPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Launcher.OpenAsync("https://www.openstreetmap.org/copyright");
                });
            }
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Backing fields for the bindable properties above; only their setters assign them, so
        /// change notification always runs.
        /// </summary>
        private GlobalInitData _globalInitData;
        private bool _isBusy;
        private ClassModel _classData;
        private CampusSecurityLocationModel _campusSecurityData;
        private LocationModel _locationData;
        private Point _mapCentreCoordinates;
        private MapMarker _mapMarker;
        private bool _isMapVisible;
        private bool _isClassVisible;
        private bool _isSecurityOfficeVisible;
        private string _mapError;

        #endregion
    }
}
