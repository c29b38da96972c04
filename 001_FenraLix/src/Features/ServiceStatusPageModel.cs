/*
 * Loads a service status summary through the cache helper when the view appears, maps it to a
 * ServiceStatusDetailModel, and publishes the header text, colour, icon and a sorted list of
 * systems as bindable properties. A refresh command reruns the same load with refresh set to true.
 * A tap command opens the public status page in the external browser. The load, refresh and tap
 * paths all return early while IsBusy is set. An Unauthorized response goes to the token expiry
 * service along with a retry callback that reloads.
 */
using FreshMvvm;
using Realms;
using AutoMapper;
using Xamarin.Forms;
using System.Linq;
using System.Net;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Core.Exceptions;
using FenraLix.Extensions;
using FenraLix.Model.Models;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.Extensions;
using FenraLix.SharedServices;
using FenraLix.Features;
using System.Windows.Input;

namespace FenraLix.Features
{
    public class ServiceStatusPageModel : FreshBasePageModel
    {
        private bool _isBusy;
		private readonly ILocalDbStorage _localDatabase;
		private readonly ICacheHelper _cacheHelper;
		private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

		public bool IsBusy
		{
			get => _isBusy;
			set
			{
				// The setter raises PropertyChanged only when the value actually changes, and the
				// setters below follow the same pattern.
				if (_isBusy == value)
				{
					return;
				}

				_isBusy = value;
				RaisePropertyChanged(nameof(IsBusy));
			}
		}
        //Refresh Command
		public Command RefreshCommand => new Command(async () => await ExecuteRefreshCommand());

		private bool _serviceStatusDataAvail;

		public bool ServiceStatusDataAvail
		{
			get => _serviceStatusDataAvail;
			set
			{
				if (_serviceStatusDataAvail == value)
					return;

				_serviceStatusDataAvail = value;
				RaisePropertyChanged(nameof(ServiceStatusDataAvail));
			}
		}

		private string _errorText;
		public string ErrorText
		{
			get => _errorText;
			set
			{
				if (string.Equals(_errorText, value, StringComparison.Ordinal))
					return;

				_errorText = value;
				RaisePropertyChanged(nameof(ErrorText));
			}
		}

        private List<ServiceStatusSystemModel> _systems;
		public List<ServiceStatusSystemModel> Systems
		{
			get => _systems;
			set
			{
				// Equals on two lists compares references, so assigning a newly built list always
				// notifies, even when its contents are identical.
				if (Equals(_systems, value))
					return;

				_systems = value;
				RaisePropertyChanged(nameof(Systems));
			}
		}

        private string _serviceStatusText;
		public string ServiceStatusText
		{
			get => _serviceStatusText;
			set
			{
				if (string.Equals(_serviceStatusText, value, StringComparison.Ordinal))
					return;

				_serviceStatusText = value;
				RaisePropertyChanged(nameof(ServiceStatusText));
			}
		}

        
		private string _serviceStatusIcon;
		public string ServiceStatusIcon
		{
			get => _serviceStatusIcon;
			set
			{
				if (string.Equals(_serviceStatusIcon, value, StringComparison.Ordinal))
					return;

				_serviceStatusIcon = value;
				RaisePropertyChanged(nameof(ServiceStatusIcon));
			}
		}

        private string _statusLevelColor;
        public string StatusLevelColor
		{
			get => _statusLevelColor;
			set
			{
				if (string.Equals(_statusLevelColor, value, StringComparison.Ordinal))
					return;

				_statusLevelColor = value;
				RaisePropertyChanged(nameof(StatusLevelColor));
			}
		}

        private string _serviceStatusPublicPage;
        public string ServiceStatusPublicPage
		{
			get => _serviceStatusPublicPage;
			set
			{
				if (string.Equals(_serviceStatusPublicPage, value, StringComparison.Ordinal))
					return;

				_serviceStatusPublicPage = value;
				RaisePropertyChanged(nameof(ServiceStatusPublicPage));
			}
		}

        public ServiceStatusPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
			_localDatabase = localDb;
			_cacheHelper = cacheHelper;
			_tokenExpiryHandlingService = tknExprHdlr;
		}

		public override void Init(object initData)
		{
			base.Init(initData);
		}

        private ICommand _openStatusTapCommand;
		public ICommand OpenStatusTapCommand
		{
			get => _openStatusTapCommand;
			set
			{
				if (Equals(_openStatusTapCommand, value))
					return;

				_openStatusTapCommand = value;
				RaisePropertyChanged(nameof(OpenStatusTapCommand));
			}
		}

		protected override async void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);

			// A new Command instance is created on every appearance, so the binding is notified
			// each time the view shows.
			OpenStatusTapCommand = new Command(OnOpenStatusTapped);
			
            await GetServiceStatus();
		}

		private async Task GetServiceStatus(bool refresh = false)
		{    
			// A call made while a load is running returns at once without waiting for that load to
			// finish.
			if (IsBusy)
				return;

			IsBusy = true;

			try
			{
				// The refresh flag is passed straight to the cache helper. It is false when the
				// view appears and true from the refresh command.
				var result = await _cacheHelper.GetServiceStatusDetail("service_status_detail", refresh);
				var serviceStatusData = Mapper.Map<ServiceStatusDetailModel>(result);

				// Data counts as available only when at least one system is present. A null result
				// or an empty Systems list takes the error branch.
				if(serviceStatusData != null && serviceStatusData.Systems != null && serviceStatusData.Systems.Count > 0)
				{
					ServiceStatusPublicPage = serviceStatusData.ServiceStatusPublicPage;
					ServiceStatusDataAvail = true;

					// Systems are sorted by IncidentLevel and then by Name. For example, two
					// systems at the same level named B and A are listed as A, B.
					Systems	= serviceStatusData.Systems.OrderBy(x => x.IncidentLevel).ThenBy(x => x.Name).ToList();

					// Service Status Header
					ServiceStatusText = serviceStatusData.StatusText;
					StatusLevelColor = serviceStatusData.StatusLevelColor;

					var fields = typeof(FontAwesomeUnicode);
            		// The field name is built from StatusLevel, so a StatusLevel of 2 looks up
            		// ServiceStatusLevel2. GetValue(null) reads it as a static field.
            		var field = fields.GetField($"ServiceStatusLevel{serviceStatusData.StatusLevel}");
					// If no field matches, ServiceStatusIcon keeps whatever value it had before.
					if (field != null)
					{
						var val = field.GetValue(null);
						ServiceStatusIcon = val.ToString();
					}
				}
				else
				{
					ServiceStatusDataAvail = false;
					ErrorText = "No Service Status data available";
				}
			}
			catch (Exception ex)
			{
				if (ex is AppHttpException)
				{
					var appHttpEx = ex as AppHttpException;
					if (appHttpEx.StatusCode == HttpStatusCode.Unauthorized)
					{
						// IsBusy is still true when the handler reports success, because the
						// method returns before its final reset. The retry clears IsBusy first so
						// the guard does not block the reload.
						Action retry = async () =>
						{
							IsBusy = false;
							await GetServiceStatus(refresh);
						};
						var success = await _tokenExpiryHandlingService.HandleChallengeFromWebApi(appHttpEx.HttpHeaderList, this, retry);
						if (success)
							return;
					}
				}
				// This is reached for any non-HTTP exception, for any other status code, or when
				// the token service reports failure.
				ErrorText = "An error occured while obtaining Service Status data";
				ServiceStatusDataAvail = false;
			}

			// This line is skipped only by the early return after a successful token challenge.
			IsBusy = false;
		}

		public async void OnOpenStatusTapped(object obj)
		{
			if (IsBusy)
				return;

			// A null or unparsable page address makes TryCreate return false, and nothing is
			// opened.
			if (Uri.TryCreate(ServiceStatusPublicPage, UriKind.RelativeOrAbsolute, out var myUri))
			{
				await BrowserActions.TryOpenBrowser(myUri, Xamarin.Essentials.BrowserLaunchMode.External);
			}
		}

		public async Task ExecuteRefreshCommand()
		{
			if (IsBusy)
				return;

			await GetServiceStatus(true);
		}
    }
}
