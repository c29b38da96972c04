namespace FenraLix.Features
{
    using FenraLix.Features.InitData;
    using FenraLix.Models;
    using FenraLix.SharedServices;

    using FreshMvvm;

    using Syncfusion.SfMaps.XForms;

    using System;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using FenraLix.Core.Exceptions;
    using FenraLix.Persistence;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using PCFinderDataModel = Model.Models.PCFinderDataModel;

    public partial class PcFinderPoolPage : ContentPage
    {
    }

    /// <summary>
    /// Page model for one lab pool. It loads the pool's info through the cache helper, exposes it
    /// together with a map marker, and renews an expired sign-in before retrying.
    /// </summary>
    public class PcFinderPoolPageModel : FreshBasePageModel
    {
        #region Globals
        private GlobalInitData globalInitData;

        /// <summary>
        ///     A simple getter for the initialisation data.
        /// </summary>
        public GlobalInitData GlobalInitData
        {
            get { return this.globalInitData; }

            set
            {
                // The equality checks in these setters stop a notification from firing when the
                // value has not changed.
                if (Equals(this.globalInitData, value))
                {
                    return;
                }

                this.globalInitData = value;
                this.RaisePropertyChanged();
            }
        }

        public bool IsBusy
        {
            get { return this._isBusy; }
            set
            {
                if (this._isBusy == value)
                    return;

                this._isBusy = value;
                this.RaisePropertyChanged();
            }
        }
        private bool _isBusy;

        /// <summary>
        /// Created on first access and reused after that, so the view always binds to the same
        /// command instance.
        /// </summary>
        public ICommand RefreshCommand => this._RefreshCommand
                                          ?? (this._RefreshCommand = new Command(async () => await this.ExecuteRefreshCommand()));

        private ICommand _RefreshCommand
        {
            get { return this.rCommand; }
            set
            {
                if (Equals(this.rCommand, value))
                {
                    return;
                }

                this.rCommand = value;
                // Raises a notification under both names, because the public RefreshCommand reads
                // through this property.
                this.RaisePropertyChanged(nameof(this.RefreshCommand));
                this.RaisePropertyChanged(nameof(this._RefreshCommand));
            }
        }
        private ICommand rCommand;

        /// <summary>
        ///  private field for SelectedPool
        /// </summary>
        private PCFinderPoolModel _SelectedPool;

        /// <summary>
        /// Property Binding for the Selected Pool
        /// </summary>
        public PCFinderPoolModel SelectedPool
        {
            get => this._SelectedPool;
            set
            {
                if (Equals(this._SelectedPool, value))
                    return;
                this._SelectedPool = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Meta field for PoolMapMarker
        /// </summary>
        private MapMarker _PoolMapMarker;

        /// <summary>
        /// Property Binding for PoolMapMarker
        /// </summary>
        public MapMarker PoolMapMarker
        {
            get => this._PoolMapMarker;
            set
            {
                if (Equals(this._PoolMapMarker, value))
                    return;
                this._PoolMapMarker = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Meta field for PoolInfo
        /// </summary>
        private PCFinderPoolInfoModel _PoolInfo;

        /// <summary>
        /// Property Binding for PoolInfo
        /// </summary>
        public PCFinderPoolInfoModel PoolInfo
        {
            get => this._PoolInfo;
            set
            {
                if (Equals(this._PoolInfo, value))
                    return;
                this._PoolInfo = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Meta field for PCFinderPoolInfoAvail
        /// </summary>
        private bool _PCFinderPoolInfoAvail;

        /// <summary>
        /// Property Binding for PCFinderPoolInfoAvail
        /// </summary>
        public bool PCFinderPoolInfoAvail
        {
            get => this._PCFinderPoolInfoAvail;
            set
            {
                if (this._PCFinderPoolInfoAvail == value)
                    return;
                this._PCFinderPoolInfoAvail = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Meta field for PCFinderPoolInfoError
        /// </summary>
        private string _PCFinderPoolInfoError;

        /// <summary>
        /// Property Binding for PCFinderPoolInfoError
        /// </summary>
        public string PCFinderPoolInfoError
        {
            get => this._PCFinderPoolInfoError;
            set
            {
                // Ordinal comparison, so two messages that differ only in case or culture still
                // count as different.
                if (string.Equals(this._PCFinderPoolInfoError, value, StringComparison.Ordinal))
                    return;
                this._PCFinderPoolInfoError = value;
                this.RaisePropertyChanged();
            }
        }

        #endregion

        #region Constructor-Services

        /// <summary>
        ///     Define viewmodel constructor dependencies.
        /// </summary>
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        /// <summary>
        /// The local database is stored here but is not read anywhere in this model.
        /// </summary>
        public PcFinderPoolPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            this._localDatabase = localDb;
            this._cacheHelper = cacheHelper;
            this._tokenExpiryHandlingService = tknExprHdlr;
        }

        #endregion

        #region Event-Handlers

        /// <summary>
        /// Takes the global initialisation data and the selected pool passed in as init data.
        /// </summary>
        /// <param name="initData"></param>
        public override void Init(object initData)
        {
            base.Init(initData);

            // Copies the app-wide init data so the view can bind to it.
            this.GlobalInitData = App.GlobalInitData; // presumed not null
            // The "as" cast gives null when initData is not a PCFinderPoolModel. ViewIsAppearing
            // checks for that null.
            this.SelectedPool = initData as PCFinderPoolModel;
        }

        /// <summary>
        /// Interesting behaviour on the viewlifecycle. when the page is popped in the back stack, viewisdisappearing is called.
        /// when it is popped back up again, isviewappearing is called again.
        /// so in this scenario, since we show ui only in response to a data event success, we call the method to load data in isviewappearing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // data from selected pool should already be there, we don't want to pop as it breaks the expectied transition left to right
            if (this.SelectedPool == null)
            {
                await this.CoreMethods.PopPageModel(false, false);
                return;
            }

            // Runs on every appearance, including when the page comes back from the back stack, so
            // the data is reloaded each time.
            await this.GetPoolData();
        }

        /// <summary>
        /// Obtain the pool info from the cache and set up the pool map marker
        /// </summary>
        /// <param name="refresh"></param>
        /// <returns></returns>
        public async Task GetPoolData(bool refresh = false)
        {
            this.IsBusy = true;
            // Clears the message left by a previous attempt so an old error is not shown next to
            // new data.
            this.PCFinderPoolInfoError = "";
            try
            {
                // The cache key is built from the pool name. For a pool named "A1" it is
                // "pcfinder_poolinfo_A1", so each pool gets its own cached entry.
                PCFinderDataModel model =
                   await this._cacheHelper.GetPCFinderPoolInfo($"pcfinder_poolinfo_{this.SelectedPool.Name}", this.SelectedPool.Name, refresh);

                var mappedModel = AutoMapper.Mapper.Map<PCFinderModel>(model);

                // A null mapped result and a result without PoolInfo are treated the same way:
                // both show the "no info" state.
                if (mappedModel != null && mappedModel.PoolInfo != null)
                {
                    this.PoolInfo = mappedModel.PoolInfo;
                    this.PCFinderPoolInfoAvail = true;

                    // The marker takes its position and label from the selected pool, not from the
                    // fetched data.
                    this.PoolMapMarker = new MapMarker
                    {
                        Latitude = this.SelectedPool.Lat,
                        Longitude = this.SelectedPool.Long,
                        Label = this.SelectedPool.Name,
                    };
                } else
                {
                    this.PCFinderPoolInfoError = "No pool info available";
                    this.PCFinderPoolInfoAvail = false;
                }
            }
            catch (Exception e)
            {
                if (e is AppHttpException exception)
                {
                    if (exception.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry action clears IsBusy first because GetPoolData sets it again
                        // on entry. It reloads with the same refresh flag as the failed call.
                        Action refreshAction = async () =>
                        {
                            this.IsBusy = false;
                            await this.GetPoolData(refresh);
                        };

                        var shouldReturn = await this._tokenExpiryHandlingService.HandleChallengeFromWebApi(
                                               exception.HttpHeaderList,
                                               this,
                                               refreshAction);
                        // When the handler takes over, the method returns here without setting an
                        // error message or clearing IsBusy. The retry action above is what clears
                        // IsBusy and runs the load again.
                        if (shouldReturn)
                        {
                            return;
                        }
                    }
                }

                // Reached for every failure, including an Unauthorized response the handler chose
                // not to take over.
                this.PCFinderPoolInfoError = "An error occured while obtaining pool info";
            }

            // Skipped only by the early return above. Every other path ends here and hides the
            // refresh indicator.
            this.IsBusy = false;
        }

        /// <summary>
        /// execute refresh for more information from the cache
        /// </summary>
        /// <returns></returns>
        public async Task ExecuteRefreshCommand()
        {
            // The pull-to-refresh control binds IsRefreshing to IsBusy. This check drops a pull
            // that arrives while a load is still running, so two loads never overlap.
            if (this.IsBusy)
                return;

            // Passing true here, and only here, asks the cache helper to refresh instead of
            // serving what it already holds.
            await this.GetPoolData(true);
        }


        #endregion
    }
}
