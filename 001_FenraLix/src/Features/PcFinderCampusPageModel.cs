/*
 * Loads and lists the PC pools of one campus, which arrives as the navigation parameter, and opens
 * a pool page when a pool is tapped. Init stores that campus. ViewIsAppearing pops the page if
 * there is no campus; otherwise it awaits GetRooms and only then creates the tap command. GetRooms
 * fetches pool data through the cache helper, maps it, and sets the sorted list, the availability
 * flag and an error text. On an unauthorized HTTP error it gives a retry action to the token
 * expiry service. IsBusy is shared state: taps and refreshes are ignored while it is true.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Threading.Tasks;
using FreshMvvm;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using System.Net;

using System.Linq;
using FenraLix.Features.InitData;
using System.Runtime.CompilerServices;

using FenraLix.SharedServices;
using AutoMapper;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.Core;
using FenraLix.Core.Exceptions;

namespace FenraLix.Features
{
	#region PC Finder Page Model

	public class PcFinderCampusPageModel : FreshBasePageModel
	{
       
        // Global Init data
        private GlobalInitData _globalInitData;
        public GlobalInitData GlobalInitData
        {
            get { return _globalInitData; }
            set
            {
                if (Object.Equals(_globalInitData, value))
                    return;
                _globalInitData = value;
                RaisePropertyChanged("GlobalInitData");
            }
        }


        private bool _isBusy;
        public override void Init(object initData)
        {
            base.Init(initData);

            this.GlobalInitData = App.GlobalInitData;
            // The `as` cast yields null when the parameter is not a PCFinderCampusModel, and
            // ViewIsAppearing handles that null by popping the page.
            this.SelectedCampus = initData as PCFinderCampusModel;
            
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                base.RaisePropertyChanged("IsBusy");
            }
        }

        private ICommand _RefreshCommand;
        /// <summary>
        /// This private backing property raises "RefreshCommand" so that bindings re-read the
        /// public command once it has been lazily created.
        /// </summary>
        private ICommand _refreshCommand
        {
            get { return _RefreshCommand; }
            set
            {
                if (Object.Equals(_RefreshCommand, value))
                    return;
                _RefreshCommand = value;
                RaisePropertyChanged("RefreshCommand");
                RaisePropertyChanged("_RefreshCommand");
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // The command is created on the first get, and every later get returns that same
                // instance.
                return _refreshCommand ?? (_refreshCommand = new Command(async () =>
                {
                    await ExecuteRefreshCommand();
                }));
            }
        }

        // Selected Campus
        private PCFinderCampusModel _selectedCampus;
        public PCFinderCampusModel SelectedCampus
        {
            get { return _selectedCampus; }
            set
            {
                if (Object.Equals(_selectedCampus, value))
                    return;
                _selectedCampus = value;
                RaisePropertyChanged("SelectedCampus");
            }
        }




        // Object Instances
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        // PC pools
        private List<PCFinderPoolModel> _pCFinderPools;
        /// <summary>
        /// The setter compares by reference, so each new list from GetRooms notifies the view, even
        /// if its contents are equal.
        /// </summary>
        public List<PCFinderPoolModel> PCFinderPools
        {
            get
            {
                return _pCFinderPools;
            }
            set
            {
                if (Object.Equals(_pCFinderPools, value))
                    return;
                _pCFinderPools = value;
                RaisePropertyChanged("PCFinderPools");
            }
        }

        private bool _pCFinderPoolsAvail;
        public bool PCFinderPoolsAvail
        {
            get
            {
                return _pCFinderPoolsAvail;
            }
            set
            {
                if (_pCFinderPoolsAvail == value)
                    return;

                _pCFinderPoolsAvail = value;
                RaisePropertyChanged("PCFinderPoolsAvail");
            }
        }


        private string _pCFinderPoolsError;
        public string PCFinderPoolsError
        {
            get
            {
                return _pCFinderPoolsError;
            }
            set
            {
                // The comparison is ordinal, so clearing an error that is already "" raises no
                // notification.
                if (string.Equals(_pCFinderPoolsError, value, StringComparison.Ordinal))
                    return;
                _pCFinderPoolsError = value;
                RaisePropertyChanged("PCFinderPoolsError");
            }
        }

        private Command _poolTapCommand;
        public Command PoolTapCommand
        {
            get { return _poolTapCommand; }
            protected set
            {
                if (Object.Equals(_poolTapCommand, value))
                    return;
                _poolTapCommand = value;
                RaisePropertyChanged("PoolTapCommand");
            }
        }



        /// <summary>
        /// GetRooms uses the cache helper to fetch pools and the token service to handle
        /// unauthorized responses.
        /// </summary>
        public PcFinderCampusPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            
            // A missing campus pops the page and skips GetRooms, which reads SelectedCampus.Code.
            if (SelectedCampus == null)
            {
                // Navigate back to the previous page if no campus was selected
                await CoreMethods.PopPageModel(false);
                return;
            }


            // The tap command is assigned only after loading finishes, so it stays null during the
            // first load. Each appearance assigns a new Command, which always differs by reference
            // and so notifies.
            await GetRooms();
            PoolTapCommand = new Command(OnPoolTapped);
        }


        #region "Load data from Bralalio API"

        /// <summary>
        /// Get pc rooms from Bralalio API
        /// </summary>
        /// <returns></returns>
        public async Task GetRooms(bool refresh = false)
        {
            // The previous error is cleared first, so a stale message does not stay next to fresh
            // data.
            IsBusy = true;
            PCFinderPoolsError = "";


            try
            {
                // The cache key joins a fixed prefix with the campus code, so campus code "A"
                // gives "pcfinder_pools_A". The refresh flag is passed through from the caller.
                var pcPoolRaw = await _cacheHelper.GetPCFinderPools("pcfinder_pools_" + SelectedCampus.Code, SelectedCampus.Code, refresh);
                var pcPool = AutoMapper.Mapper.Map<PCFinderModel>(pcPoolRaw);
                // Null data, a null pool list and an empty pool list all count as unavailable.
                if (pcPool != null && pcPool.Pools != null && pcPool.Pools.Count > 0)
                {
                    // Pools are sorted by Label into a new list before they replace the bound
                    // collection.
                    PCFinderPools = pcPool.Pools.OrderBy(x => x.Label).ToList();
                    PCFinderPoolsAvail = true;
                }
                else
                {
                    PCFinderPoolsError = "Pool Data Not Available";
                    PCFinderPoolsAvail = false;
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    var cachedBralalioApiException = ex as AppHttpException;
                    if (cachedBralalioApiException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry clears IsBusy and reruns GetRooms with the same refresh value
                        // it was called with.
                        Action tryAgain = async () =>
                        {
                            IsBusy = false;
                            await GetRooms(refresh);
                        };
                        var _result = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(cachedBralalioApiException.HttpHeaderList, this, tryAgain);
                        // On a true result the method returns early, so IsBusy stays true and no
                        // error text is set; only tryAgain clears the busy flag on this path.
                        if (_result == true)
                        {
                            return;
                        }
                    }
                }

                // Any other exception, including an unauthorized error the token service did not
                // handle, ends here with a generic message.
                PCFinderPoolsError = "An error occured while obtaining pc pools";
                PCFinderPoolsAvail = false;
            }




            // This line is reached after success, after empty data and after handled errors, but
            // not after the early return above.
            IsBusy = false;
        }

        /// <summary>
        /// Page navigation with emitted command
        /// </summary>
        /// <param name="obj"></param>
        public void OnPoolTapped(object obj)
        {
            // Taps that arrive while pools are loading are dropped.
            if (this.IsBusy)
            {
                return;
            }
            // Both casts expect a Syncfusion tapped-item argument carrying a PCFinderPoolModel;
            // any other type throws InvalidCastException.
            var e = (Syncfusion.ListView.XForms.ItemTappedEventArgs)obj;
            var data = (PCFinderPoolModel)e.ItemData;
            // The campus image is written onto the tapped pool object in the shown list, so the
            // pushed pool page receives it with the pool.
            data.CampusImage = SelectedCampus.Image;
            CoreMethods.PushPageModel<PcFinderPoolPageModel>(data);
        }


        public async Task ExecuteRefreshCommand()
        {
            // The refresh command does nothing while a load is running, so repeated pulls cannot
            // start overlapping loads.
            if (IsBusy)
                return;
            await GetRooms(refresh: true);
        }
        #endregion

    }

    #endregion
}
