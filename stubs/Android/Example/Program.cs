// Example for the Android stand-in: registers the 002 renderers from their ExportRenderer attributes, renders an element with each, and prints what each did. See README.md.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Views;
using Android.Widget;
using FenraLix.Droid.CustomRenderers;
using FenraLix.Extensions;
using FenraLix.Features;
using FenraLix.Stubs.FormsPlatform;
using FreshMvvm;
using Google.Android.Material.BottomNavigation;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace FenraLix.Stubs.Android.Example
{
    public static class Program
    {
        public static void Main()
        {
            // What the Android host does at its start: Forms.Init registers the renderers, the activity becomes current.
            ConsolePlatform.Init();
            var exports = typeof(PickerCustomRenderer).Assembly.GetCustomAttributes<ExportRendererAttribute>().ToArray();
            Registrar.RegisterRenderers(exports);
            var activity = new Activity();
            CrossCurrentActivity.Current.Activity = activity;
            Console.WriteLine("Registered " + exports.Length + " renderers from the ExportRenderer attributes.");

            // A text field as the theme draws it, to compare with.
            var plain = new EditText(activity);
            Print(new Picker(), renderer => "background " + plain.Background + " -> " + Control(renderer).Background);
            Print(new DatePicker(), renderer => "background " + plain.Background + " -> " + Control(renderer).Background
                + ", gravity " + plain.Gravity + " -> " + Control(renderer).Gravity);
            Print(new TimePicker(), renderer => "background " + plain.Background + " -> " + Control(renderer).Background);
            Print(new CustomFrame { HasShadow = true }, renderer => "elevation " + renderer.Elevation + ", translationZ " + renderer.TranslationZ + ", z " + renderer.GetZ());

            // The main tabs as the Bootstrapper makes them: tabs of NavigationPages, toolbar at the bottom.
            var tabs = new FreshTabbedNavigationContainer("ExampleTabs");
            AndroidSpecific.TabbedPage.SetToolbarPlacement(tabs, AndroidSpecific.ToolbarPlacement.Bottom);
            tabs.Children.Add(new NavigationPage(new ContentPage { Title = "Home" }) { Title = "Home" });
            tabs.Children.Add(new NavigationPage(new ContentPage { Title = "More" }) { Title = "More" });
            var tabbed = Print(tabs, renderer => TabState(renderer, activity));
            var bar = (BottomNavigationView)((ViewGroup)tabbed.GetChildAt(0)).GetChildAt(1);

            var pageModel = new CourseRecordingPageModel();
            MessagingCenter.Send(pageModel, "HideTabNav");
            Console.WriteLine("  HideTabNav: " + TabState(tabbed, activity));
            MessagingCenter.Send(pageModel, "ShowTabNav");
            Console.WriteLine("  ShowTabNav: " + TabState(tabbed, activity));

            tabs.CurrentPage.Navigation.PushAsync(new ContentPage { Title = "Detail" }).Wait();
            var stack = tabs.CurrentPage.Navigation.NavigationStack;
            Console.Write("  Home tab reselected with " + stack.Count + " pages on its stack: ");
            bar.SelectedItemId = bar.SelectedItemId;
            Console.WriteLine(tabs.CurrentPage.Navigation.NavigationStack.Count + " left (" + tabs.CurrentPage.Navigation.NavigationStack.Last().Title + ")");
        }

        private static ViewGroup Print(VisualElement element, Func<ViewGroup, string> effect)
        {
            var renderer = (ViewGroup)Platform.CreateRendererWithContext(element, CrossCurrentActivity.Current.Activity);
            Console.WriteLine(element.GetType().Name + " -> " + renderer.GetType().Name + ": " + effect(renderer));
            return renderer;
        }

        private static EditText Control(ViewGroup renderer)
        {
            return (EditText)renderer.GetChildAt(0);
        }

        private static string TabState(ViewGroup renderer, Activity activity)
        {
            var bar = (BottomNavigationView)((ViewGroup)renderer.GetChildAt(0)).GetChildAt(1);
            bool fullscreen = activity.Window.Attributes.Flags.HasFlag(WindowManagerFlags.Fullscreen);
            return "bottom bar height " + bar.LayoutParameters.Height + ", window full screen " + (fullscreen ? "on" : "off");
        }
    }
}
