/*
 * Backs the course popup: each button command records the chosen action on the selected course and
 * hands that course, with the page model that opened the popup, to
 * PopUpTapBehaviour.CourseActionSelected. Init takes a CoursePopUpInitData from the navigation
 * parameter and stores it in CourseInitData. Every command and can-execute check reads that state.
 * Each can-execute check enables its button only when the matching availability flag on the
 * selected course is true, and treats a missing course as unavailable. ViewIsAppearing closes the
 * popup again when no course was passed in.
 */
using System;
using FreshMvvm;
using FenraLix.SharedServices;
using FenraLix.Persistence;
using FenraLix.Features.InitData;
using FenraLix.Enums;
using Xamarin.Forms;
using FenraLix.Converters;

namespace FenraLix.Features
{
    public class CoursePopupPageModel : FreshBasePageModel
    {
        private Action<string> _buttonSelected;
        private CoursePopUpInitData _courseInitData;
        readonly ITokenExpiryHandlingService _tokenExpiryHandlingService;
       

        public Action<string> ButtonSelected
        {
            get { return _buttonSelected; }
            set
            {
                if (Object.Equals(_buttonSelected, value))
                    return;

                _buttonSelected = value;
                RaisePropertyChanged(nameof(ButtonSelected));
            }
        }

        /// <summary>
        /// The setter announces the command properties as well as itself. Each command getter
        /// builds a fresh Command, so a binding that re-reads them gets can-execute checks that see
        /// the new course data. Assigning an equal value raises nothing.
        /// </summary>
        public CoursePopUpInitData CourseInitData
        {
            get { return _courseInitData; }
            set
            {
                if (Object.Equals(_courseInitData, value))
                    return;

                _courseInitData = value;
                RaisePropertyChanged(nameof(MoodleButtonCommand));
                RaisePropertyChanged(nameof(RecordingsButtonCommand));
                RaisePropertyChanged(nameof(EReadingsButtonCommand));
                RaisePropertyChanged(nameof(COButtonCommand));
                RaisePropertyChanged(nameof(MCEButtonCommand));
                RaisePropertyChanged(nameof(CourseInitData));
            }
        }
        

        public CoursePopupPageModel(ILocalDbStorage localDb, ICacheHelper cacheHelper, ITokenExpiryHandlingService tknExprHdlr)
        {
            _tokenExpiryHandlingService = tknExprHdlr;
        }

        /// <summary>
        /// The "as" cast leaves CourseInitData null when the parameter is missing or of another
        /// type. That null is the case ViewIsAppearing treats as a failed course selection.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            CourseInitData = initData as CoursePopUpInitData;
        }

        /// <summary>
        /// Runs each time the popup is shown, after Init has set CourseInitData.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // If there is no information about the subject after the popup page is opened, there must have been some error during course selection. 
            // If this is the case, something obviously went wrong, so let the user go back to the course select screen to retry:  
            if (CourseInitData?.SelectedCourse == null)
            {
                await CoreMethods.PopPopupPageModel(true);
                return;
            }
        }        

        /// <summary>
        /// Each read returns a new Command bound to CanMoodleButtonCommandExecute. The body
        /// re-checks for a selected course because Execute can be called without consulting the
        /// can-execute check.
        /// </summary>
        public Command MoodleButtonCommand
        {
            get { return new Command(
                async () => {
                    if (CourseInitData?.SelectedCourse != null)
                    {
                        // The action is set on the course before the handoff, so
                        // CourseActionSelected receives a course that already says which button
                        // was tapped.
                        CourseInitData.SelectedCourse.SelectedPopupAction = CourseActions.moodle;
                        PopUpTapBehaviour.CourseActionSelected(CourseInitData.SelectedCourse, CourseInitData.PreviousPageModel);
                    }
                },
                CanMoodleButtonCommandExecute); }
        }

        /// <summary>
        /// Returns false when CourseInitData or its SelectedCourse is null, as the command bodies
        /// also check for null first.
        /// </summary>
        public bool CanMoodleButtonCommandExecute() => CourseInitData?.SelectedCourse?.MoodleCourseUrlAvail == true;


        /// <summary>
        /// Same pattern as the Moodle command, tagging the course with the recordings action.
        /// </summary>
        public Command RecordingsButtonCommand
        {
            get { return new Command(
                async () => {
                    if (CourseInitData?.SelectedCourse != null)
                    {
                        CourseInitData.SelectedCourse.SelectedPopupAction = CourseActions.recordings;
                        PopUpTapBehaviour.CourseActionSelected(CourseInitData.SelectedCourse, CourseInitData.PreviousPageModel);
                    }
                },
                CanRecordingsButtonCommandExecute); }
        }

        /// <summary>
        /// A course whose RecordingsAvail is false or missing leaves the recordings button
        /// disabled.
        /// </summary>
        public bool CanRecordingsButtonCommandExecute() => CourseInitData?.SelectedCourse?.RecordingsAvail == true;


        /// <summary>
        /// Same pattern, tagging the course with the e-readings action; enabled only by
        /// EReadingsUrlAvail.
        /// </summary>
        public Command EReadingsButtonCommand
        {
            get { return new Command(
                async () => {
                    if (CourseInitData?.SelectedCourse != null)
                    {
                        CourseInitData.SelectedCourse.SelectedPopupAction = CourseActions.ereadings;
                        PopUpTapBehaviour.CourseActionSelected(CourseInitData.SelectedCourse, CourseInitData.PreviousPageModel);
                    }
                },
                CanEReadingsButtonCommandExecute); }
        }
        
        public bool CanEReadingsButtonCommandExecute() => CourseInitData?.SelectedCourse?.EReadingsUrlAvail == true;


        /// <summary>
        /// Same pattern for the course outline action, gated by CourseOutlineUrlAvail.
        /// </summary>
        public Command COButtonCommand
        {
            get
            {
                return new Command(
                async () => {
                    if (CourseInitData?.SelectedCourse != null)
                    {
                        CourseInitData.SelectedCourse.SelectedPopupAction = CourseActions.courseoutline;
                        PopUpTapBehaviour.CourseActionSelected(CourseInitData.SelectedCourse, CourseInitData.PreviousPageModel);
                    }
                },
                CanCOButtonCommandExecute);
            }
        }

        public bool CanCOButtonCommandExecute() => CourseInitData?.SelectedCourse?.CourseOutlineUrlAvail == true;


        /// <summary>
        /// Built without a can-execute check, so the contacts button stays enabled whatever the
        /// course data says. The null guard is the only protection when no course is set.
        /// </summary>
        public Command ContactsButtonCommand
        {
            get
            {
                return new Command(
                async () =>
                {
                    if (CourseInitData?.SelectedCourse != null)
                    {
                        CourseInitData.SelectedCourse.SelectedPopupAction = CourseActions.contacts;
                        PopUpTapBehaviour.CourseActionSelected(CourseInitData.SelectedCourse, CourseInitData.PreviousPageModel);
                    }
                });
            }
        }

        /// <summary>
        /// Same pattern for the mce action, gated by MCEUrlAvail through
        /// CanMCEButtonCommandExecute.
        /// </summary>
        public Command MCEButtonCommand
        {
            get
            {
                return new Command(
                async () =>
                {
                    if (CourseInitData?.SelectedCourse != null)
                    {
                        CourseInitData.SelectedCourse.SelectedPopupAction = CourseActions.mce;
                        PopUpTapBehaviour.CourseActionSelected(CourseInitData.SelectedCourse, CourseInitData.PreviousPageModel);
                    }
                },
                CanMCEButtonCommandExecute);
            }
        }

        /// <summary>
        /// A null CourseInitData, a null SelectedCourse or a false flag all give false, because
        /// only an explicit true passes the comparison.
        /// </summary>
        public bool CanMCEButtonCommandExecute() => CourseInitData?.SelectedCourse?.MCEUrlAvail == true;
    }
}
