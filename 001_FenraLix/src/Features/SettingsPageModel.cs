namespace FenraLix.Features
{
    using System;
    using System.Net;
    using System.Threading.Tasks;

    using FreshMvvm;
    using Syncfusion.SfListView.XForms;
    using Syncfusion.XForms.Buttons;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    using FenraLix.Core.Exceptions;
    using FenraLix.Enums;
    using FenraLix.Features.InitData;
    using FenraLix.Persistence;
    using FenraLix.SharedServices;

    /// <summary>
    /// PageModel view model for new settings page
    /// </summary>
    public class SettingsPageModel : FreshBasePageModel
    {
        #region Private Properties

        /// <summary>
        /// Property variable for course loading status
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Student campus cohort flag - D for distance/L for local/S for all study mode specialization
        /// </summary>
        private string studentCohortFlag = "L";

        /// <summary>
        /// On campus students online status
        /// </summary>
        private bool onCampusStatus = true;

        /// <summary>
        /// Do we need to display on campus seel
        /// </summary>
        private bool displayOnCampus = false;

        /// <summary>
        /// Has user selected on campus course mode
        /// </summary>
        private bool onCampusSelected = false;

        /// <summary>
        /// State changing command
        /// </summary>
        private Command<SfSwitch> onCampusStateChangingCommand;

        /// <summary>
        /// Is settings available
        /// </summary>
        private bool settingsAvail = false;

        /// <summary>
        /// Error on settings
        /// </summary>
        private string settingsError;

        #endregion

        /// <summary>
        /// Settings page contructor
        /// </summary>
        /// <param name="localDb">Local database storage</param>
        /// <param name="cacheHelper">Cache helper</param>
        /// <param name="tknExprHdlr">Token expiry handling service</param>
        public SettingsPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            this._localDatabase = localDb;
            this._cacheHelper = cacheHelper;
            this._tokenExpiryHandlingService = tknExprHdlr;

            // The command is created once, so the view binds to a single handler for switch
            // changes.
            this.OnCampusStateChangingCommand = new Command<SfSwitch>(this.OnCampusStateChanging);
        }

        /// <summary>
        /// Gets or sets global initialisation data
        /// </summary>
        public GlobalInitData GlobalInitData
        {
            get => this.clt;
            set
            {
                // Like the other setters, this skips the change notification when the value has
                // not changed, which keeps bindings from updating needlessly.
                if (Equals(this.clt, value))
                {
                    return;
                }

                this.clt = value;
                this.RaisePropertyChanged("GlobalInitData");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether gets the busy status of the view model's operations
        /// </summary>
        public bool IsBusy
        {
            get { return this._isBusy; }
            set
            {
                if (this._isBusy == value)
                {
                    return;
                }

                this._isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating Student campus Cohort Flag - D for distance/L for local/S for all study mode specialization
        /// </summary>
        public string StudentCohortFlag
        {
            get => this.studentCohortFlag;
            set
            {
                if (string.Equals(this.studentCohortFlag, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.studentCohortFlag = value;
                this.RaisePropertyChanged("StudentCohortFlag");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating on campus students online status
        /// </summary>
        public bool OnCampusStatus
        {
            get => this.onCampusStatus;
            set
            {
                if (this.onCampusStatus == value)
                {
                    return;
                }

                this.onCampusStatus = value;
                this.RaisePropertyChanged("OnCampusStatus");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating do we need to display on campus seel
        /// </summary>
        public bool DisplayOnCampus
        {
            get => this.displayOnCampus;
            set
            {
                if (this.displayOnCampus == value)
                {
                    return;
                }

                this.displayOnCampus = value;
                this.RaisePropertyChanged("DisplayOnCampus");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating has user selected on campus course mode
        /// </summary>
        public bool OnCampusSelected
        {
            get => this.onCampusSelected;
            set
            {
                if (this.onCampusSelected == value)
                {
                    return;
                }

                this.onCampusSelected = value;
                this.RaisePropertyChanged("OnCampusSelected");
            }
        }

        /// <summary>
        /// Gets or sets state changing command
        /// </summary>
        public Command<SfSwitch> OnCampusStateChangingCommand
        {
            get => this.onCampusStateChangingCommand;
            set
            {
                if (Equals(this.onCampusStateChangingCommand, value))
                {
                    return;
                }

                this.onCampusStateChangingCommand = value;
                this.RaisePropertyChanged("OnCampusStateChangingCommand");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating is settings available
        /// </summary>
        public bool SettingsAvail
        {
            get => this.settingsAvail;
            set
            {
                if (this.settingsAvail == value)
                {
                    return;
                }

                this.settingsAvail = value;
                this.RaisePropertyChanged("SettingsAvail");
            }
        }

        /// <summary>
        /// Gets or sets error related to settings
        /// </summary>
        public string SettingsError
        {
            get => this.settingsError;
            set
            {
                if (string.Equals(this.settingsError, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.settingsError = value;
                this.RaisePropertyChanged("SettingsError");
            }
        }

        #region Override Methods

        /// <summary>
        /// initialise data
        /// </summary>
        /// <param name="initData">initialisation data</param>
        public override void Init(object initData)
        {
            base.Init(initData);
            // Data passed in by navigation wins; App.GlobalInitData is only the fallback. A
            // non-null initData of any other type throws an InvalidCastException.
            this.GlobalInitData = (GlobalInitData)(initData ?? App.GlobalInitData);
            // Without a logged-in user, the cohort flag stays "L" and OnCampusStatus stays true,
            // so the on-campus switch stays hidden.
            if (this.GlobalInitData != null && this.GlobalInitData.LoggedInUser != null)
            {
                this.StudentCohortFlag = this.GlobalInitData.LoggedInUser.StudentCohortFlag;
                this.OnCampusStatus = this.GlobalInitData.LoggedInUser.OnCampusStatus;
            }
        }

        /// <summary>
        /// On front end page appearance
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event Arguments</param>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Settings are reloaded each time the page appears, not just once after Init.
            await this.GetSettings(false);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Get student settings
        /// </summary>
        /// <param name="refresh">Do we need to refresh</param>
        /// <returns>Settings List</returns>
        private async Task GetSettings(bool refresh = false)
        {
            this.IsBusy = true;
            // Clears any earlier message so that a successful reload does not keep showing it.
            this.SettingsError = "";
            try
            {
                // A null GlobalInitData throws here, which the catch turns into the generic load
                // error.
                string studentNumber = this.GlobalInitData.CurrentUserId;
                if (!string.IsNullOrEmpty(studentNumber))
                {
                    // The on-campus switch is shown only when the cohort flag is exactly the name
                    // of StudentEnrolmentType.U, compared with ordinal, case-sensitive string
                    // equality. A null flag would throw here and be reported as a load error.
                    this.DisplayOnCampus = this.StudentCohortFlag.Equals(StudentEnrolmentType.U.ToString());
                    if (this.DisplayOnCampus)
                    {
                        // OnCampusSelected is copied only when the switch is shown, so for other
                        // cohorts it keeps its earlier value.
                        this.OnCampusSelected = this.OnCampusStatus;
                    }

                    this.SettingsAvail = true;
                }
                else
                {
                    this.SettingsError = "No settings currently available";
                    this.SettingsAvail = false;
                }
            }
            catch (Exception ex)
            {
                // Only an HTTP 401 is handed to the token service; every other failure goes
                // straight to the generic error message.
                if (ex is AppHttpException && ((AppHttpException)ex).StatusCode == HttpStatusCode.Unauthorized)
                {
                    AppHttpException appHttp = ex as AppHttpException;
                    //// AD Token related variables
                    Action authenticationActionWhenComplete = new Action(
                        async () =>
                        {
                            this.IsBusy = false;
                            await this.GetSettings(refresh);
                        });
                    var hasTokenResolved = await this._tokenExpiryHandlingService.HandleChallengeFromWebApi(
                        appHttp.HttpHeaderList,
                        this,
                        authenticationActionWhenComplete);
                    // When the token service reports it has taken over, return at once, leaving
                    // IsBusy true and SettingsError empty until the callback reloads.
                    if (hasTokenResolved)
                    {
                        return;
                    }
                }

                this.SettingsError = "An error occured while loading settings";
            }

            this.IsBusy = false;
        }

        /// <summary>
        /// On campus state flag used to toggle between the mode
        /// </summary>
        /// <param name="obj">sfswitch control object</param>
        private async void OnCampusStateChanging(SfSwitch obj)
        {
            this.IsBusy = true;
            try
            {
                // A null IsOn leaves storage, the user and the dialog untouched, and IsBusy is
                // still cleared below.
                if (obj.IsOn.HasValue)
                {
                    // The switch value is stored inverted: on writes "no" and off writes "yes".
                    // Whatever reads "OnCampusStatus" back must apply the same inversion or the
                    // saved mode flips.
                    await SecureStorage.SetAsync("OnCampusStatus", obj.IsOn.Value ? "no" : "yes");
                    // Keeps the in-memory user in step with the stored string, so it is also the
                    // negation of the switch. Only the global user is changed here, so this page's
                    // OnCampusStatus stays as it was until Init runs again.
                    App.GlobalInitData.LoggedInUser.OnCampusStatus = !obj.IsOn.Value;
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Selection Saved, please exit the app and enter again in order for changes to fully take effect.", null, "OK");
                }
            }
            catch (Exception)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("An error occured during save, your selection has not been saved", null, "OK");
            }

            this.IsBusy = false;
        }

        #endregion

        #region Private Repositories

        /// <summary>
        /// Local database storage object
        /// </summary>
        private readonly ILocalDbStorage _localDatabase;

        /// <summary>
        /// Cache property
        /// </summary>
        private readonly ICacheHelper _cacheHelper;

        /// <summary>
        /// Token expiry Handling service
        /// </summary>
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        private GlobalInitData clt;

        #endregion
    }
}
