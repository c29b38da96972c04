/*
 * Loads the about screen's data when the view appears and exposes it through bindable properties.
 * The data comes from the cache helper and is mapped to an AboutModel, then filled with the app
 * version, the logged-in user and, when emulating, the API endpoint. The load, the refresh command
 * and the link handler share IsBusy, so a refresh or a link tap during a load is ignored. An
 * Unauthorized HTTP failure is handed to the token expiry service with a retry callback that runs
 * the load again.
 */
using System;
using FreshMvvm;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using System.Net;
using Xamarin.Essentials;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using FenraLix.Core.Exceptions;
using FenraLix.Models;
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using AutoMapper;

namespace FenraLix.Features
{
	/// <summary>
	/// About PageModel
	/// </summary>
    public class AboutPageModel : FreshBasePageModel
	{
		private GlobalInitData _globalInitData;
		public GlobalInitData GlobalInitData
		{
			get => _globalInitData;
			set
			{
				if (Equals(_globalInitData, value)) return;
				_globalInitData = value;
				RaisePropertyChanged(nameof(GlobalInitData));
			}
		}

		private bool _isBusy;

		/// <summary>
		/// Is the PageModel busy?
		/// </summary>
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
				RaisePropertyChanged();
			}
		}

		private AboutModel _aboutContent;
		/// <summary>
		/// Gets or sets the about content
		/// </summary>
		public AboutModel AboutContent
		{
			get => _aboutContent;
			set
			{
				if (Equals(_aboutContent, value)) return;
				_aboutContent = value;
				// AboutAvail is computed from AboutContent, so its change is raised here too,
				// keeping bindings on both in step.
				RaisePropertyChanged(nameof(AboutAvail));
				RaisePropertyChanged(nameof(AboutContent));
			}
		}

		/// <summary>
		/// Gets if the about content is available
		/// </summary>
		public bool AboutAvail => AboutContent != null;

		private string _aboutError;
		/// <summary>
		/// Gets or sets the about error
		/// </summary>
		public string AboutError
		{
			get => _aboutError;
			set
			{
				if (string.Equals(_aboutError, value, StringComparison.Ordinal))
					return;
				_aboutError = value;
				RaisePropertyChanged(nameof(AboutError));
			}
		}

		ICommand _refreshCommand;
		ICommand _RefreshCommand
		{
			get => _refreshCommand;
			set
			{
				if (Equals(_refreshCommand, value)) return;
				_refreshCommand = value;
				// The public RefreshCommand reads through this property and creates the command on
				// first access, so a change is raised for both names.
				RaisePropertyChanged(nameof(RefreshCommand));
				RaisePropertyChanged(nameof(_RefreshCommand));
			}
		}

		/// <summary>
		/// Gets the refresh command.
		/// </summary>
		public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));

		ICommand _linkCommand;

		/// <summary>
		/// Gets the link command
		/// </summary>
		public ICommand LinkCommand
		{
			get => _linkCommand;
			private set
			{
				if (Equals(_linkCommand, value)) return;
				_linkCommand = value;
				RaisePropertyChanged(nameof(LinkCommand));
			}
		}

		readonly ILocalDbStorage _localDatabase;
		readonly ICacheHelper _cacheHelper;
		readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

		/// <summary>
		/// Parameterised AboutPage PageModel view/viewmodel/pagemodel
		/// </summary>
		public AboutPageModel(ILocalDbStorage localDb,
						   ICacheHelper cacheHelper,
						   ITokenExpiryHandlingService tknExprHdlr)
		{
			this._localDatabase = localDb;
			this._cacheHelper = cacheHelper;
			this._tokenExpiryHandlingService = tknExprHdlr;
		}

		public override void Init(object initData)
		{
			base.Init(initData);
			// GetAboutContent reads CurrentUserId and LoggedInUser from this object, so it has to
			// be set before the view appears.
			GlobalInitData = App.GlobalInitData;
		}

		/// <summary>
		/// Viewisappearing
		/// </summary>
		protected async override void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			await GetAboutContent();
			// LinkCommand stays null until the first load finishes, whether that load succeeded or
			// not.
			LinkCommand = new Command(OnLinkTapped);
		}

		private async Task GetAboutContent(bool refresh = false)
		{
			IsBusy = true;
			// Clears any error left by a previous attempt before trying again.
			AboutError = "";

			try
			{
				var current_user = GlobalInitData.CurrentUserId;
				// With an empty user id nothing is loaded and no error is set; only IsBusy is
				// reset at the end.
				if (!string.IsNullOrEmpty(current_user))
				{
					// The refresh flag is true only from ExecuteRefreshCommand and is passed
					// through to the cache helper.
					var aboutData = await _cacheHelper.GetAboutData("about", refresh);
					var data = Mapper.Map<AboutModel>(aboutData);
					if (data != null)
					{
						data.AppVersion = $"{AppInfo.VersionString} (Build {AppInfo.BuildString})";
						// In emulation the shown user is the emulated one, and the endpoint prefix
						// is displayed, without the user id suffix.
						if (GlobalInitData.IsEmulate)
						{
							data.LoggedInAs = $"Emulating: {GlobalInitData.LoggedInUser.DisplayName}";
							data.EndPoint = Core.Config.Settings.ApiEndpointPrefix;
							data.DisplayEndPoint = true;
						}
						else
						{
							data.LoggedInAs = $"{GlobalInitData.LoggedInUser.DisplayName} ({GlobalInitData.CurrentUserId})";
						}
						AboutContent = data;
					}
					else
					{
						AboutError = "No data currently available";
					}
				}
			}
			catch (Exception ex)
			{
				// Only an Unauthorized AppHttpException goes to the token service. If it reports
				// the challenge as handled, the method returns early with IsBusy still true and no
				// error set. The retry callback then clears IsBusy and reloads with the same
				// refresh flag.
				if (ex is AppHttpException && ((AppHttpException)ex).StatusCode == HttpStatusCode.Unauthorized)
				{
					var apiE = ex as AppHttpException;
					Action onRetry = new Action(async () =>
					{
						IsBusy = false;
						await GetAboutContent(refresh);
					});

					var onHandleChallengeRes =
						await _tokenExpiryHandlingService.HandleChallengeFromWebApi(apiE.HttpHeaderList, this, onRetry);

					if (onHandleChallengeRes)
					{
						return;
					}
				}
				// Reached for any other exception, or when the token service did not handle the
				// challenge.
				AboutError = "An error occured while obtaining about app data" ;
			}

			IsBusy = false;
		}

		/// <summary>
		/// Link tapped, open in web
		/// </summary>
		/// <param name="obj"></param>
		public async void OnLinkTapped(object obj)
		{
			if (IsBusy)
				return;
			// The command parameter is expected to be a URL string. Because of RelativeOrAbsolute,
			// a relative value still passes TryCreate.
			var url = (string)obj;
			if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var uriOut))
			{
				await BrowserActions.TryOpenBrowser(uriOut, BrowserLaunchMode.External);
			}
		}

		/// <summary>
		/// Executes the refresh command.
		/// </summary>
		public async Task ExecuteRefreshCommand()
		{
			// Skips the refresh while a load, or a pending token retry, still holds IsBusy.
			if (IsBusy)
				return;
			await GetAboutContent(true);
		}
	}
}
