/*
 * Downloads a map PDF from the URL in the LocationUrlModel passed at navigation and exposes it as
 * a stream for the view, along with busy and error flags. Init stores the location and starts a
 * background download that is not awaited. RefreshCommand repeats the same download through
 * GetPdfStream. GetPdfStream follows at most one 302 redirect, and on any exception it sets the
 * error text and flag and returns null. IsBusy is set by both paths and makes a refresh do nothing
 * while a download is still running.
 */
using FreshMvvm;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using Command = Xamarin.Forms.Command;

namespace FenraLix.Features
{
    public class MapsPdfPageModel : FreshBasePageModel
    {
        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public MapsPdfPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        private GlobalInitData globalInitData;
        public GlobalInitData GlobalInitData
        {
            get { return globalInitData; }
            set
            {
                // Each setter here raises PropertyChanged only when the value actually changes, so
                // bindings are not refreshed for repeated assignments.
                if (object.Equals(globalInitData, value))
                    return;
                globalInitData = value;
                RaisePropertyChanged(nameof(GlobalInitData));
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
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        private ICommand refreshCommand;
        /// <summary>
        /// Private backing property for the lazily built command. Its setter notifies for the
        /// public RefreshCommand name too, so bindings pick up the instance created on first read.
        /// </summary>
        private ICommand _RefreshCommand
        {
            get => refreshCommand;
            set
            {
                if (object.Equals(refreshCommand, value))
                    return;
                refreshCommand = value;
                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged(nameof(_RefreshCommand));
            }
        }
        /// <summary>
        /// The command is created on the first read and the same instance is returned after that.
        /// </summary>
        public ICommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        private LocationUrlModel location;
        public LocationUrlModel Location
        {
            get { return location; }
            set
            {
                if (object.Equals(location, value))
                    return;
                location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }

        private Stream pdfDocumentStream;

        public Stream PdfDocumentStream
        {
            get
            {
                return pdfDocumentStream;
            }
            set
            {
                if (object.Equals(pdfDocumentStream, value))
                    return;
                pdfDocumentStream = value;
                RaisePropertyChanged(nameof(PdfDocumentStream));
            }
        }
        
        private string pdfError;
        public string PdfError
        {
            get { return pdfError; }
            set
            {
                // Ordinal comparison, so only identical text skips the notification.
                if (string.Equals(pdfError, value, StringComparison.Ordinal))
                    return;
                pdfError = value;
                RaisePropertyChanged(nameof(PdfError));
            }
        }

        private bool errorOccurred;
        public bool ErrorOccurred
        {
            get { return errorOccurred; }
            set
            {
                if (errorOccurred == value)
                    return;
                errorOccurred = value;
                RaisePropertyChanged(nameof(ErrorOccurred));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Only a LocationUrlModel starts a download. Any other payload, including null, shows
            // the error and makes no request.
            if (initData is LocationUrlModel)
            {
                IsBusy = true;
                Location = initData as LocationUrlModel;
                if (Location != null)
                {
                    // Not awaited, so Init returns before the download finishes. The stream
                    // reaches the view later through the PdfDocumentStream change notification.
                    SetStreamAsync();
                }
            }
            else
            {
                PdfError = "An error occured obtaining map PDF file";
                ErrorOccurred = true;
            }
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        private async void SetStreamAsync()
        {
            // GetPdfStream catches its own exceptions, so IsBusy is always cleared afterwards,
            // whether a stream or null comes back.
            IsBusy = true;
            PdfDocumentStream = await GetPdfStream();
            IsBusy = false;
        }

        private async Task<Stream> GetPdfStream()
        {
            try
            {
                // Clears the flag so a successful refresh hides an earlier failure. PdfError keeps
                // its old text.
                ErrorOccurred = false;
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(Location.Url);

                // Only a 302 status triggers a second request, and only one. Any other status
                // falls through; a non-success status, including other redirect codes, shows the
                // error message instead of returning a stream.
                if (response.StatusCode == HttpStatusCode.Found)
                {
                    HttpResponseMessage redirectedResponse = await httpClient.GetAsync(response.Headers.Location.AbsoluteUri);
                    redirectedResponse.EnsureSuccessStatusCode();
                    return await redirectedResponse.Content.ReadAsStreamAsync();
                }
                // Throws for any non-2xx status. The catch below turns that into a null result.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStreamAsync();
            }
            catch (Exception)
            {
                // Any failure, such as a network error, an HTTP error status or a missing redirect
                // target, ends here. The caller then assigns null, which replaces any document
                // already shown.
                PdfError = "An error occured obtaining map PDF file";
                ErrorOccurred = true;
                return null;
            }
        }

        public async Task ExecuteRefreshCommand()
        {
            // Ignores the refresh while the initial load or an earlier refresh is still running,
            // because both set IsBusy before awaiting.
            if (IsBusy)
                return;

            IsBusy = true;
            PdfDocumentStream = await GetPdfStream();
            IsBusy = false;
        }
    }
}
