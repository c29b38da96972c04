/*
 * A page model for choosing the buttons shown on the home page, where exactly three must be picked
 * from an offered list. Each time the page appears, it clears the selection and loads two lists
 * through CustomizeButtonHelper: the offered buttons and the saved home buttons. Saved ids are
 * matched onto the offered items so the list view can mark them. Selection changes cap the list at
 * three and switch the save colour, and saving writes the selection to the cache helper under
 * "custom_buttons" and pops the page. IsBusy stops loads and saves from overlapping, and an
 * Unauthorized response is passed to the token expiry service with a callback that runs the load
 * again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class CustomizationPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Colour strings bound through SaveButtonColor: ButtonActive when exactly three buttons
        /// are selected, ButtonDisabled otherwise.
        /// </summary>
        private static string ButtonActive = "#0052A0";
        private static string ButtonDisabled = "#AAAAAA";

        /// <summary>
        /// GetSetButtons and OnSaveTapped return at once while this is true, so a second load or
        /// save started during one in progress is dropped, not queued.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        private GlobalInitData _globalInitData;
        public GlobalInitData GlobalInitData
        {
            get { return _globalInitData; }
            set
            {
                if (Equals(_globalInitData, value)) return;
                _globalInitData = value;
                RaisePropertyChanged(nameof(GlobalInitData));
            }
        }

        /// <summary>
        /// These defaults are passed to GetAvailCustomButtons unless Init finds a logged-in user
        /// and copies that user's values; the saved-button lookup reads the user's values directly
        /// instead.
        /// </summary>
        private string _studentCohortFlag = "L";
        public string StudentCohortFlag
        {
            get { return _studentCohortFlag; }
            set
            {
                if (string.Equals(_studentCohortFlag, value, StringComparison.Ordinal)) return;
                _studentCohortFlag = value;
                RaisePropertyChanged(nameof(StudentCohortFlag));
            }
        }

        private bool _onCampusStatus = true;
        public bool OnCampusStatus
        {
            get { return _onCampusStatus; }
            set
            {
                if (_onCampusStatus == value) return;
                _onCampusStatus = value;
                RaisePropertyChanged(nameof(OnCampusStatus));
            }
        }


        private ObservableCollection<object> _buttons;
        public ObservableCollection<object> Buttons
        {
            get { return _buttons; }
            set
            {
                if (Equals(_buttons, value)) return;
                _buttons = value;
                RaisePropertyChanged(nameof(Buttons));
            }
        }

        /// <summary>
        /// True after a load that returned at least one offered button; false after an empty result
        /// or a failed load.
        /// </summary>
        private bool _buttonsAvail;
        public bool ButtonsAvail
        {
            get { return _buttonsAvail; }
            set
            {
                if (_buttonsAvail == value) return;
                _buttonsAvail = value;
                RaisePropertyChanged(nameof(ButtonsAvail));
            }
        }

        private ObservableCollection<object> _selectedButtonList;

        /// <summary>
        /// Its setter raises change notifications for both SelectedButtons and its own name, so
        /// assigning SelectedButtons updates bindings on either name.
        /// </summary>
        private ObservableCollection<object> _selectedButtons
        {
            get { return _selectedButtonList; }
            set
            {
                if (Equals(_selectedButtonList, value)) return;
                _selectedButtonList = value;
                RaisePropertyChanged(nameof(SelectedButtons));
                RaisePropertyChanged(nameof(_selectedButtons));
            }
        }

        /// <summary>
        /// Holds the same object instances that fill Buttons, taken from the offered list, which
        /// lets the list view treat them as items within its source; OnSelectionChanged changes
        /// this collection in place.
        /// </summary>
        public ObservableCollection<object> SelectedButtons
        {
            get { return _selectedButtons; }
            set
            {
                if (Equals(SelectedButtons, value)) return;
                _selectedButtons = value;
                RaisePropertyChanged(nameof(SelectedButtons));
            }
        }


        private string _saveButtonColor = ButtonDisabled;

        public string SaveButtonColor
        {
            get { return _saveButtonColor; }
            set
            {
                if (string.Equals(_saveButtonColor, value, StringComparison.Ordinal)) return;
                _saveButtonColor = value;
                RaisePropertyChanged(nameof(SaveButtonColor));
            }
        }

        /// <summary>
        /// The constructor assigns this public field directly, so that assignment raises no change
        /// notification.
        /// </summary>
        public Command<SfListView> selectionChangedCommand;

        public Command<SfListView> SelectionChangedCommand
        {
            get { return selectionChangedCommand; }
            set
            {
                if (Equals(selectionChangedCommand, value)) return;
                selectionChangedCommand = value;
                RaisePropertyChanged(nameof(SelectionChangedCommand));
            }
        }

        private System.Windows.Input.ICommand _refreshCommand;

        private System.Windows.Input.ICommand _RefreshCommand
        {
            get { return _refreshCommand; }
            set
            {
                if (Equals(_refreshCommand, value)) return;
                _refreshCommand = value;
                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged(nameof(_RefreshCommand));
            }
        }

        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                // Created on first read and then reused; it runs a load with isRefresh set to
                // true.
                return _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }

        private System.Windows.Input.ICommand _saveCommand;
        public System.Windows.Input.ICommand SaveCommand
        {
            get { return _saveCommand; }
            private set
            {
                if (Equals(_saveCommand, value)) return;
                _saveCommand = value;
                RaisePropertyChanged(nameof(SaveCommand));
            }
        }

        private System.Windows.Input.ICommand _cancelCommand;
        public System.Windows.Input.ICommand CancelCommand
        {
            get { return _cancelCommand; }
            private set
            {
                if (Equals(_cancelCommand, value)) return;
                _cancelCommand = value;
                RaisePropertyChanged(nameof(CancelCommand));
            }
        }

        private string _error;
        public string Error
        {
            get { return _error; }
            set
            {
                if (string.Equals(_error, value, StringComparison.Ordinal)) return;
                _error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }

        private bool _isError;
        public bool IsError
        {
            get { return _isError; }
            set
            {
                if (_isError == value) return;
                _isError = value;
                RaisePropertyChanged(nameof(IsError));
            }
        }

        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;
        public CustomizationPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
            selectionChangedCommand = new Command<SfListView>(OnSelectionChanged);
            SaveCommand = new Command(OnSaveTapped);
            CancelCommand = new Command(OnCancelTapped);
        }
        public override void Init(object initData)
        {
            base.Init(initData);

            // When there is no logged-in user, StudentCohortFlag and OnCampusStatus keep their
            // defaults.
            GlobalInitData = App.GlobalInitData;

            if (GlobalInitData?.LoggedInUser != null)
            {
                StudentCohortFlag = GlobalInitData?.LoggedInUser.StudentCohortFlag;
                OnCampusStatus = GlobalInitData.LoggedInUser.OnCampusStatus;
            }
        }

        protected override  async void  ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // A new empty collection on each appearance discards the previous visit's selection
            // before reloading, so a load that returns early leaves nothing selected.
            SelectedButtons = new ObservableCollection<object>();
            await this.GetSetButtons();
        }

        /// <summary>
        /// Retrieves list of available buttons for the student to chose from
        /// and also the existing selected buttons
        /// </summary>
        /// <param name="isRefresh"></param>
        /// <returns></returns>
        private async Task GetSetButtons(bool isRefresh = false)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            IsError = false;
            Error = "";

            try
            {
                // With no logged-in user nothing is loaded, Buttons keeps its old value, and only
                // the save colour is recomputed below.
                if (GlobalInitData.LoggedInUser != null)
                {
                    var availButtons = await CustomizeButtonHelper.GetAvailCustomButtons(_cacheHelper,
                    StudentCohortFlag,
                    OnCampusStatus,
                    isRefresh);

                    var cb = await CustomizeButtonHelper.GetCustomHomeButtons(_cacheHelper,
                        GlobalInitData.LoggedInUser.StudentCohortFlag,
                        GlobalInitData.LoggedInUser.OnCampusStatus);

                    if (availButtons != null && availButtons.Count > 0)
                    {
                        Buttons = availButtons.Cast<object>().ToObservableCollection();

                        // The saved selection is applied only when exactly three entries come
                        // back; otherwise SelectedButtons stays as set before, empty after the
                        // page appears. Example: saved ids A, XX and C give two selected items, A
                        // and C, so saving stays disabled.
                        if (cb != null && cb.Count == 3)
                        {
                            var selButtonsObjects = new ObservableCollection<object>();

                            foreach (var appPage in cb)
                            {
                                //skip XX it is only used to fill up 3 buttons
                                //otherwise datagrid lib complains that the selected items are not
                                //from within the list
                                if (appPage.Id == "XX")
                                    continue;

                                // An id in cb with no match in availButtons is skipped, so the
                                // selection holds only offered buttons.
                                var matchedButton = availButtons.FirstOrDefault(x => x.Id == appPage.Id);
                                if (matchedButton != null)
                                    selButtonsObjects.Add(matchedButton);
                            }

                            // The whole collection is replaced, so the list view receives the new
                            // selection through change notification.
                            SelectedButtons = selButtonsObjects;
                        }

                        ButtonsAvail = true;
                    }
                    else
                    {
                        // An empty or null offered list is reported with the same message as a
                        // thrown exception.
                        Error = "An error occured retrieving buttons";
                        ButtonsAvail = false;
                    }
                }
            }
            catch (Exception e)
            {
                //see if this is due to expired token, if so request a new one using the refresh
                //token. On successfully receiving this from the the two factor auth page,
                //TokenExpiryHandlingService.ContinueToOriginallyExecutedService is invoked
                //to reinvoke this method
                //please note if we reach this point we *know* that the user is authenticated but
                //the access token has expired. In the error path below the user may not be
                //authenticated.
                if (e is AppHttpException)
                {
                    var appException = e as AppHttpException;
                    if (appException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        //once we reevaluate the new token we need to reinvoke the service

                        Action continueToOriginallyExecutedService = async () =>
                        {
                            // IsBusy must be cleared first, because the outer call returned with
                            // it still true and GetSetButtons exits while it is set.
                            IsBusy = false;
                            await this.GetSetButtons(isRefresh);
                        };

                        // The service receives the response headers, this page model and the retry
                        // callback, and its result decides whether the error message is shown.
                        var challengeProcessed = await _tokenExpiryHandlingService
                            .HandleChallengeFromWebApi(appException.HttpHeaderList, this,
                            continueToOriginallyExecutedService);

                        // Returning here skips the save colour, IsError and IsBusy updates, so the
                        // page stays busy until the callback reruns the load.
                        if (challengeProcessed)
                            return;
                    }
                }

                // Reached for exceptions that are not AppHttpException, for status codes other
                // than Unauthorized, and when the challenge was not processed.
                Error = "An error occured retrieving buttons";
                ButtonsAvail = false;
            }

            // Recomputed after every completed load, so a selection restored from the saved
            // buttons enables saving straight away.
            if (SelectedButtons.Count == 3)
                SaveButtonColor = ButtonActive;
            else
                SaveButtonColor = ButtonDisabled;

            // Derived from Error so the two stay consistent; an empty message means no error.
            IsError = !string.IsNullOrEmpty(Error);

            IsBusy = false;
        }

        public async void OnSaveTapped(object obj)
        {
            if (IsBusy)
                return;

            // Saving is refused unless exactly three are selected; IsError is set here because no
            // load runs to derive it.
            if (SelectedButtons == null || SelectedButtons.Count != 3)
            {
                Error = "3 buttons must be selected!";
                IsError = true;
                return;
            }

            IsBusy = true;
            Error = "";

            try
            {
                // The selection is stored under the key "custom_buttons", and the alert is awaited
                // before the page is popped.
                _cacheHelper.SetCustomButtons("custom_buttons", SelectedButtons);
                await UserDialogs.Instance.AlertAsync("Button Selection Saved", null, "OK");
                await CoreMethods.PopPageModel(false);
            }
            catch (Exception)
            {
                // On any failure the page stays open with this message in Error.
                Error = "Error occured saving button selection";
            }
            // Reached on both paths; after a successful save the page has already been popped by
            // this point.
            IsBusy = false;
        }

        /// <summary>
        /// Just pops the current model e.g close 
        /// </summary>
        /// <param name="obj"></param>
        public async void OnCancelTapped(object obj)
        {
            await CoreMethods.PopPageModel(false);
        }

        /// <summary>
        /// Limits the selection to 3 buttons and changes the save button
        /// based on whether exactly 3 are selected
        /// </summary>
        /// <param name="listView"></param>
        private void OnSelectionChanged(SfListView listView)
        {
            // Only one entry is removed per call, and it is the one at index 3. A count of four
            // drops back to three, but a count above four would stay above three.
            if (SelectedButtons.Count > 3)
            {
                //remove last selected
                SelectedButtons.RemoveAt(3);
            }

            // The same rule as at the end of GetSetButtons, so the colour tracks the selection
            // between loads.
            if (SelectedButtons.Count == 3)
                SaveButtonColor = ButtonActive;
            else
                SaveButtonColor = ButtonDisabled;
        }

        /// <summary>
        /// Retrieves available and selected buttons after the user
        /// refreshes the page via pulldown
        /// </summary>
        /// <returns></returns>
        public async Task ExecuteRefreshCommand()
        {
            // The true flag goes to GetAvailCustomButtons and is also captured by the retry
            // callback after a token challenge.
            await GetSetButtons(true);
        }
    }
}
