/*
 * Backs the assessment screen. Navigation hands an AssessmentModel to Init, which also copies the
 * app-wide init data from App. Each time the view appears, the page removes itself if it has no
 * usable assessment. Two commands open the assessment's submit or extension address in the
 * external browser.
 */
using FenraLix.Extensions;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.Persistence;
using FenraLix.SharedServices;
using FreshMvvm;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenraLix.Features
{
    public partial class AssessmentPage : ContentPage
    {
    }


    public class AssessmentPageModel : FreshBasePageModel
    {
        private GlobalInitData globalInitData;
        private GlobalInitData GlobalInitData
        {
            get
            {
                return globalInitData;
            }
            set
            {
                // The equality check stops change notifications when the same value is assigned
                // again.
                if(Equals(globalInitData, value))
                    return;

                globalInitData = value;
                RaisePropertyChanged(nameof(GlobalInitData));
            }
        }

        private AssessmentModel assessment;
        public AssessmentModel Assessment
        {
            get
            {
                return assessment;
            }
            set
            {
                if(Equals(assessment, value))
                    return;

                assessment = value;
                RaisePropertyChanged(nameof(Assessment));
            }
        }

        private readonly ILocalDbStorage _localDatabase;
        private readonly ICacheHelper _cacheHelper;
        private readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;

        public AssessmentPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _localDatabase = localDb;
            _cacheHelper = cacheHelper;
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        /// <summary>
        /// Init runs before the view appears, so ViewIsAppearing sees whatever Assessment is set
        /// here. Init data of any other type, or null, leaves Assessment as it was, which is null
        /// on a new instance.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            if(initData is AssessmentModel)
            {
                Assessment = initData as AssessmentModel;
            }

            GlobalInitData = App.GlobalInitData;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // This runs on every appearance, not only the first. A missing assessment or an empty
            // module id pops the page straight away, non-modal and without animation.
            if (Assessment == null || String.IsNullOrEmpty(Assessment.MoodleCourseModuleId))
            {
                CoreMethods.PopPageModel(false, false);
            }
        }

        public Command SubmitCommand 
        { 
            get 
            { 
                // Each read of the property builds a new Command. Nothing happens unless SubmitUrl
                // is non-empty and Uri.TryCreate accepts it, and relative strings pass that check
                // too.
                return new Command(async() => 
                {
                    if(Assessment != null && !String.IsNullOrEmpty(Assessment.SubmitUrl) && Uri.TryCreate(Assessment.SubmitUrl, UriKind.RelativeOrAbsolute, out var uri))
                    {
                        await BrowserActions.TryOpenBrowser(uri, BrowserLaunchMode.External);
                    }
                }); 
            } 
        }

        public Command ExtensionCommand
        { 
            get 
            { 
                // This follows the same rules as SubmitCommand, applied to ExtensionUrl.
                return new Command(async() => 
                {
                    if(Assessment != null && !String.IsNullOrEmpty(Assessment.ExtensionUrl) && Uri.TryCreate(Assessment.ExtensionUrl, UriKind.RelativeOrAbsolute, out var uri))
                    {
                        await BrowserActions.TryOpenBrowser(uri, BrowserLaunchMode.External);
                    }
                }); 
            } 
        }
    }
}
