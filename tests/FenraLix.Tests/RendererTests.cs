/*
 * Builds Android renderers for single Xamarin.Forms elements against one shared Activity and
 * checks what each one draws. The picker, date picker and time picker renderers must leave a
 * GradientDrawable background with no stroke. The frame renderer must raise shadowed frames only.
 * The tabbed page renderer is driven with HideTabNav and ShowTabNav messages and with a tab
 * reselect inside a signed-in session.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using FenraLix.Droid.CustomRenderers;
using FenraLix.Extensions;
using FenraLix.Features;
using FenraLix.NavigationContainers;
using FenraLix.Stubs.FormsPlatform;
using FenraLix.Tests.Support;
using Google.Android.Material.BottomNavigation;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace FenraLix.Tests
{
    /// <summary>The Android renderers (002), registered from their ExportRenderer attributes as the platform does.</summary>
    public class RendererTests
    {
        /// <summary>
        /// One Activity is shared by every test and is also set as the current activity. Window
        /// flags set by one test stay on it afterwards.
        /// </summary>
        private static readonly Activity Activity = new Activity();

        /// <summary>
        /// Runs once, before the first test uses the class. The renderers must be registered before
        /// any Render call, because CreateRendererWithContext looks them up in the Registrar.
        /// </summary>
        static RendererTests()
        {
            ConsolePlatform.Init();
            Registrar.RegisterRenderers(typeof(PickerCustomRenderer).Assembly.GetCustomAttributes<ExportRendererAttribute>().ToArray());
            CrossCurrentActivity.Current.Activity = Activity;
        }

        private static T Render<T>(VisualElement element) =>
            (T)Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(element, Activity);

        private static void AssertNoBorder(EditText control)
        {
            // IsType fails if the platform's default background was kept. A zero stroke width
            // together with a transparent stroke colour means no underline or border is drawn.
            var background = Assert.IsType<GradientDrawable>(control.Background);
            Assert.Equal(0, background.StrokeWidth);
            Assert.Equal(Android.Graphics.Color.Transparent, background.StrokeColor);
        }

        [Fact]
        public void PickerIsDrawnWithoutUnderline()
        {
            AssertNoBorder(Render<PickerCustomRenderer>(new Picker()).Control);
        }

        [Fact]
        public void DatePickerIsDrawnWithoutUnderlineAndCentred()
        {
            var control = Render<DatePickerCustomRenderer>(new DatePicker()).Control;

            AssertNoBorder(control);
            Assert.Equal(GravityFlags.Center, control.Gravity);
        }

        [Fact]
        public void TimePickerIsDrawnWithoutUnderline()
        {
            AssertNoBorder(Render<TimePickerCustomRenderer>(new TimePicker()).Control);
        }

        [Fact]
        public void CustomFrameWithShadowIsRaisedAndWithoutIsNot()
        {
            var raised = Render<FrameCustomShadowRenderer>(new CustomFrame { HasShadow = true });
            var flat = Render<FrameCustomShadowRenderer>(new CustomFrame { HasShadow = false });

            // Elevation and translation Z are compared together. A shadowed frame must have 30 for
            // both, and a frame without a shadow must have 0 for both.
            Assert.Equal((30f, 30f), (raised.Elevation, raised.GetZ()));
            Assert.Equal((0f, 0f), (flat.Elevation, flat.GetZ()));
        }

        [Fact]
        public async Task TabBarHidesForTheRecordingShowsAgainAndReselectPopsToTheTabRoot()
        {
            await using var session = await AppSession.SignedIn("smith01a");
            var renderer = Render<TabbedPageCustomRenderer>(session.App.MainPage);
            // The bottom bar is found by position, as the second child of the renderer's first
            // child. A change to the renderer's view layout breaks this lookup.
            var bar = (BottomNavigationView)((ViewGroup)renderer.GetChildAt(0)).GetChildAt(1);
            var recording = new CourseRecordingPageModel();
            bool FullScreen() => Activity.Window.Attributes.Flags.HasFlag(WindowManagerFlags.Fullscreen);

            MessagingCenter.Send(recording, "HideTabNav");
            // Landscape, then landscape the other way round: hidden twice before shown again.
            MessagingCenter.Send(recording, "HideTabNav");
            // Two hide messages leave a zero-height bar and a fullscreen window. A single
            // ShowTabNav then restores WrapContent height and clears fullscreen.
            Assert.Equal((0, true), (bar.LayoutParameters.Height, FullScreen()));
            MessagingCenter.Send(recording, "ShowTabNav");
            Assert.Equal((ViewGroup.LayoutParams.WrapContent, false), (bar.LayoutParameters.Height, FullScreen()));

            var more = await session.TapMore("ST");
            await session.Front<SettingsPageModel>();
            // Assigning the selected item id to itself reselects the current tab. This is expected
            // to pop Settings and bring back the same More page model.
            bar.SelectedItemId = bar.SelectedItemId;
            Assert.Same(more, await session.Front<MorePageModel>());
        }
    }
}
