/*
 * Loads IT help desk contact details through the cache helper, maps them to a display model, and
 * exposes commands that open a browser, place a phone call or start an email from those details.
 * Data is loaded each time the view appears and again on refresh; both paths go through
 * GetHelpDeskData, which sets IsBusy, the error text and the availability flag. A 401 response is
 * handed to the token expiry service along with a callback that retries the same load. IsBusy is
 * the shared guard: refresh and button taps are ignored while a load is running.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Newtonsoft.Json;
using System.Net;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class ItHelpDeskPageModel : FreshMvvm.FreshBasePageModel
    {
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;
        private GlobalInitData GlobalInitData { get => _GlobalInitData; set { if (Equals(_GlobalInitData, value)) return; _GlobalInitData = value; RaisePropertyChanged(nameof(GlobalInitData)); } }
        private GlobalInitData _GlobalInitData;
        public bool IsBusy { get => _isBusy; set { if (_isBusy == value) return; _isBusy = value; RaisePropertyChanged(nameof(IsBusy)); } }
        bool _isBusy;

        /// <summary>
        /// Raises change for the public RefreshCommand too, so bindings see the command once it is
        /// created lazily.
        /// </summary>
        private ICommand _RefreshCommand { get => _refreshCommand; set { if (Equals(_refreshCommand, value)) return; _refreshCommand = value; RaisePropertyChanged(nameof(RefreshCommand)); RaisePropertyChanged(nameof(_RefreshCommand));}}
        private ICommand _refreshCommand;
        /// <summary>
        /// Created on first read and then reused, because the getter assigns the private property.
        /// </summary>
        public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async ()=> await ExecuteRefreshCommand()));
        public ICommand ButtonTapCommand { get => buttonTapCommand; private set { if (Equals(buttonTapCommand, value)) return; buttonTapCommand = value; RaisePropertyChanged(nameof(ButtonTapCommand)); } }
        private ICommand buttonTapCommand;

        public ItHelpDeskModel HelpDeskData { get => _helpDeskData; set { if (Equals(_helpDeskData, value)) return; _helpDeskData = value; RaisePropertyChanged(nameof(HelpDeskData)); } }
        private ItHelpDeskModel _helpDeskData;

        public string HelpDeskDataError { get => _helpDeskDataError; set { if (string.Equals(_helpDeskDataError, value, StringComparison.Ordinal)) return; _helpDeskDataError = value; RaisePropertyChanged(nameof(HelpDeskDataError)); } }
        private string _helpDeskDataError;

        public bool ITHelpDeskDataAvail { get => _iTHelpDeskDataAvail; set { if (_iTHelpDeskDataAvail == value) return; _iTHelpDeskDataAvail = value; RaisePropertyChanged(nameof(ITHelpDeskDataAvail)); } }
        private bool _iTHelpDeskDataAvail;

        public ItHelpDeskPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }
        public override void Init(object initData)
        {
            base.Init(initData);
            // Copies the app-wide init data into this page model when it is initialised.
            this.GlobalInitData = App.GlobalInitData;
        }
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The load is awaited before ButtonTapCommand is assigned, so bound buttons have no
            // command until the first load finishes or fails. Each appearance reloads the data and
            // assigns a new command.
            await GetHelpDeskData();

            ButtonTapCommand = new Command(OnButtonTapped);
        }

        private async Task GetHelpDeskData(bool refresh = false)
        {
            IsBusy = true;
            // Cleared up front so that a message from an earlier failure does not stay visible
            // during a reload.
            HelpDeskDataError = "";
            try
            {
                // The load on appearing passes refresh = false and the refresh command passes
                // true, using the same "ithelpdesk" key.
                var result = await _cacheHelper.GetItHelpDeskData("ithelpdesk", refresh);
                    HelpDeskData = Mapper.Map<ItHelpDeskModel>(result);
                // A null mapping result gives the "not currently available" text rather than the
                // error text.
                if (HelpDeskData == null)
                {
                    HelpDeskDataError = "IT Help Desk contact information not currently available";
                    ITHelpDeskDataAvail = false;
                }
                else
                {
                    ITHelpDeskDataAvail = true;
                }
            }
            catch (Exception ex)
            {
                if (ex is AppHttpException)
                {
                    AppHttpException appHttpException = ex as AppHttpException;
                    if (appHttpException.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The retry keeps the original refresh flag. It clears IsBusy first
                        // because the early return below skips the final IsBusy = false, so IsBusy
                        // stays true until this callback runs.
                        Action actionOnAccessTokenRefresh = async () => { IsBusy = false; await GetHelpDeskData(refresh); };
                        var isChallengeHandled = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpException.HttpHeaderList, this, actionOnAccessTokenRefresh);
                        // If the challenge is handled, no error is shown; the callback is left to
                        // reload the data.
                        if (isChallengeHandled)
                            return;
                    }
                }
                // Reached for non-HTTP exceptions, for HTTP errors other than 401, and for 401s
                // that the service did not handle.
                HelpDeskDataError = "An error occured while obtaining IT Help Desk contact data";
                ITHelpDeskDataAvail = false;
            }
            IsBusy = false;
        }

        public async void OnButtonTapped(Object obj)
        {
            // Taps are ignored while a load is in progress, including while a token challenge is
            // pending.
            if (IsBusy)
                return;

            // The command parameter must be a string or null; any other type makes this cast throw
            // InvalidCastException.
            var res = (string)obj;

            if (!string.IsNullOrEmpty(res) && HelpDeskData != null)
            {
                // Only these four values do anything; any other string is ignored.
                switch (res)
                {
                    case ("ASKIT"):
                        if(!string.IsNullOrEmpty(HelpDeskData.AskItUrl)){
                            Uri uri;
                            // The bool result is ignored because uri is left null when parsing
                            // fails, and the next line checks for that.
                            Uri.TryCreate(HelpDeskData.AskItUrl, UriKind.RelativeOrAbsolute, out uri);
                            if(uri != null)
                                await Extensions.BrowserActions.TryOpenBrowser(uri, Xamarin.Essentials.BrowserLaunchMode.External);
                        }
                        break;
                    case ("PHONE"):
                        if (!string.IsNullOrEmpty(HelpDeskData.PhoneNo))
                            ContactActions.MakePhoneCall(HelpDeskData.PhoneNo);
                        break;
                    case ("ONLINE"):
                        if(!string.IsNullOrEmpty(HelpDeskData.LogCallOnlineUrl)){
                            Uri uri;
                            Uri.TryCreate(HelpDeskData.LogCallOnlineUrl, UriKind.RelativeOrAbsolute, out uri);
                            if(uri != null)
                                await Extensions.BrowserActions.TryOpenBrowser(uri, Xamarin.Essentials.BrowserLaunchMode.External);
                        }
                        break;
                    case ("EMAIL"):
                        if (!string.IsNullOrEmpty(HelpDeskData.EmailAddress))
                            await ContactActions.SendEmailAsync("", "", HelpDeskData.EmailAddress);
                        break;
                }
            }
        }

        public async Task ExecuteRefreshCommand()
        {
            // Ignored if a load is already running; otherwise it reloads with refresh = true.
            if (IsBusy)
                return;
            await GetHelpDeskData(true);
        }
    }
}
