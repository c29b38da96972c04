/*
 * Carries out the action a user picked from a course card's popup. All open popups are closed
 * first, then the course's SelectedPopupAction chooses between opening one of the course's links
 * in the external browser and pushing a detail page model with the course as its initialisation
 * data.
 */
using System;
using FreshMvvm;
using FenraLix.Enums;
using FenraLix.Extensions;
using FenraLix.Features;
using FenraLix.Models;
using Xamarin.Essentials;
namespace FenraLix.Converters
{
    public static class PopUpTapBehaviour
    {
        /// <summary>
        /// To perform the action on tap the course card.
        /// </summary>
        /// <param name="selectedCourse"></param>
        /// <param name="currentPage"></param>
        public static async void CourseActionSelected(CourseModel selectedCourse, FreshBasePageModel currentPage)
        {
            // Runs before any navigation, so the popup no longer sits over the page or browser
            // that follows.
            currentPage.CoreMethods.PopAllPopups();

            // Any action value not listed below only closes the popups and does nothing else.
            switch (selectedCourse.SelectedPopupAction)
            {
                case CourseActions.moodle:

                    // Navigate to moodle URL
                    if (Uri.TryCreate(selectedCourse.MoodleCourseUrl, UriKind.RelativeOrAbsolute, out var uri))
                    {
                        // A URL string that Uri.TryCreate rejects, such as null, is skipped
                        // without notice; RelativeOrAbsolute also accepts relative strings like
                        // "course/5".
                        await uri.TryOpenBrowser(BrowserLaunchMode.External);
                    }

                    break;

                // The recordings and contacts actions navigate inside the app, handing the whole
                // selectedCourse to the pushed page model instead of opening a link.
                case CourseActions.recordings:

                    // Push the recordings page
                    await currentPage.CoreMethods.PushPageModel<CourseRecordingsPageModel>(selectedCourse);

                    break;

                case CourseActions.ereadings:

                    // Navigate to eReading link
                    if (Uri.TryCreate(selectedCourse.EReadingsUrl, UriKind.RelativeOrAbsolute, out var uereading))
                    {
                        await uereading.TryOpenBrowser(BrowserLaunchMode.External);
                    }

                    break;

                case CourseActions.courseoutline:

                    // Navigate to course outline link
                    if (Uri.TryCreate(selectedCourse.CourseOutlineUrl, UriKind.RelativeOrAbsolute, out var ucourseout))
                    {
                        await ucourseout.TryOpenBrowser(BrowserLaunchMode.External);
                    }

                    break;

                case CourseActions.contacts:

                    // Push the contacts page
                    await currentPage.CoreMethods.PushPageModel<CourseContactsPageModel>(selectedCourse);

                    break;

                case CourseActions.mce:

                    // Navigate to MCE link
                    if (Uri.TryCreate(selectedCourse.MCEUrl, UriKind.RelativeOrAbsolute, out var mceUri))
                    {
                        await mceUri.TryOpenBrowser(BrowserLaunchMode.External);
                    }

                    // After the awaited navigation or browser call finishes the method ends; being
                    // async void, callers cannot await it.
                    break;
            }
        }
    }
}
