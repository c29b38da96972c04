/*
 * Backs a version-check page with bindable mismatch, busy and error-message state, each raising a
 * change notice only when its value really changes. Init keeps the navigation container passed as
 * init data, the page hides its navigation bar as it appears, and a command sends the user to the
 * app store through a platform service.
 */
using System;
using FreshMvvm;
using FenraLix.Model.Repository.Interface;
using FenraLix.SharedServices;
using Xamarin.Forms;

namespace FenraLix.Features
{
    public class VersionCheckPageModel : FreshBasePageModel
    {
        private bool _isVersionMismatch = false;
        public bool IsVersionMismatch
        {
            get => _isVersionMismatch;
            set
            {
                if (_isVersionMismatch == value)
                    return;
                _isVersionMismatch = value;
                RaisePropertyChanged();
            }
        }
        private string _exceptionMessage;
        public string ExceptionMessage
        {
            get => _exceptionMessage;
            set
            {
                // Ordinal comparison means two nulls count as equal, while texts differing only by
                // letter case still notify.
                if (string.Equals(_exceptionMessage, value, StringComparison.Ordinal))
                    return;
                _exceptionMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts true, so a bound busy indicator shows from the first appearance until something
        /// sets it false.
        /// </summary>
        private bool _isBusy = true;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        FreshNavigationContainer _navigationContainer;
        IAppVersionRepository _appVersionRepository;

        public VersionCheckPageModel(IAppVersionRepository appVersionRepo)
        {
            _appVersionRepository = appVersionRepo;
        }

        public override void Init(object initData)
        {
            // The `as` cast leaves the field null, rather than throwing, when init data is absent
            // or of another type.
            _navigationContainer = initData as FreshNavigationContainer;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            NavigationPage.SetHasNavigationBar(CurrentPage, false);
            base.ViewIsAppearing(sender, e);
        }

        /// <summary>
        /// Each read of this property builds a new Command, and the platform store implementation
        /// is resolved only when the command runs.
        /// </summary>
        public Command OpenStoreCommand => new Command(() =>
        {
            IAppStorePage appStore = DependencyService.Get<IAppStorePage>();
            appStore.OpenStorePage();

        });


    }
}
