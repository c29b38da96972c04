/*
 * Resolves every concrete FreshBasePageModel in the app assembly through FreshMvvm on the main
 * loop. It checks that each one gets a page named after it, with that model as the binding
 * context. The device, console platform, AutoMapper and App are set up anew first, so the test
 * starts from a fresh global state. A signed-in user and per-type init data are supplied for the
 * page models that need them during setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraLix.Configuration;
using FenraLix.Features;
using FenraLix.Features.InitData;
using FenraLix.Models;
using FenraLix.Stubs.FormsPlatform;
using FenraLix.Tests.Support;
using FreshMvvm;
using Xamarin.Forms;
using Xunit;

namespace FenraLix.Tests
{
    public class PagesTests
    {
        [Fact]
        public Task EveryPageModelResolvesToItsPageWithItsResources() => MainLoop.InvokeAsync(() =>
        {
            TestDevice.Reset();
            ScriptedConsole.Install();
            ConsolePlatform.Init();
            AutoMapper.Mapper.Reset();
            Application.Current = new App();

            var pageModels = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(FreshBasePageModel).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();
            // A logged-in user is set before any page is resolved, for the page models that read
            // the user while they initialise.
            App.GlobalInitData.LoggedInUser = new Controls.User { UserPrincipalName = "smith01a", StudentCohortFlag = "U" };
            // Only these two page models get init data. TryGetValue leaves data null for every
            // other type, and null is then passed as their init data.
            var initData = new Dictionary<Type, object>
            {
                { typeof(CoursePopupPageModel), new CoursePopUpInitData { SelectedCourse = new CourseModel() } },
                { typeof(BookingsBookPageModel), new RoomBookingSearchSelectModel { SpaceId = "1" } }
            };

            foreach (var pageModelType in pageModels)
            {
                initData.TryGetValue(pageModelType, out var data);
                // ResolvePageModel has more than one overload, so reflection picks the generic one
                // that takes a single init-data argument. It is then closed over the current type.
                var resolve = typeof(FreshPageModelResolver).GetMethods()
                    .Single(m => m.Name == "ResolvePageModel" && m.IsGenericMethod && m.GetParameters().Length == 1)
                    .MakeGenericMethod(pageModelType);
                var page = (Page)resolve.Invoke(null, new[] { data });

                Assert.Equal(pageModelType.Name.Replace("PageModel", "Page"), page.GetType().Name);
                Assert.IsType(pageModelType, page.BindingContext);
            }
            // The lower bound makes the test fail if the type scan found few page models, instead
            // of passing with almost nothing checked.
            Assert.True(pageModels.Count > 40);
        });
    }
}
