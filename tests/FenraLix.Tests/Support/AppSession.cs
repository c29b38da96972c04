using System;
using System.Linq;
using System.Threading.Tasks;
using FenraLix.Stubs.Api;
using FenraLix.Stubs.FormsPlatform;
using FenraLix.Stubs.Host;
using Xamarin.Forms;

namespace FenraLix.Tests.Support
{
    /// <summary>
    /// The API stand-in on 127.0.0.1 and the app started against it as the host starts it, on a new
    /// device, with the console answers given.
    /// </summary>
    public sealed class AppSession : IAsyncDisposable
    {
        private AppSession(RunningApi api, ScriptedConsole console)
        {
            Api = api;
            Console = console;
        }

        public RunningApi Api { get; }

        public ScriptedConsole Console { get; }

        public App App { get; private set; }

        public Page FrontPage => ConsolePlatform.CurrentPage(App);

        /// <summary>
        /// Starts the API stand-in and the app; the test goes on on the app's main thread, where the
        /// user's taps run.
        /// </summary>
        public static OnMainThread<AppSession> Start(params string[] answers) => new OnMainThread<AppSession>(StartApp(answers));

        private static async Task<AppSession> StartApp(string[] answers)
        {
            TestDevice.Reset();
            var session = new AppSession(await ApiServer.StartAsync(), ScriptedConsole.Install(answers));
            session.Restart();
            return session;
        }

        /// <summary>
        /// Starts the app and signs the user in, answering "Yes" to being remembered and, for the
        /// cohort U student smith01a, the on-campus question; returns once Home is in front.
        /// </summary>
        public static OnMainThread<AppSession> SignedIn(string user, bool onCampus = true) =>
            new OnMainThread<AppSession>(SignIn(user, onCampus));

        private static async Task<AppSession> SignIn(string user, bool onCampus)
        {
            var session = await StartApp(user == "smith01a" ? new[] { user, "Yes", onCampus ? "Yes" : "No" } : new[] { user, "Yes" });
            await session.FrontPageOf<Features.HomePage>();
            return session;
        }

        /// <summary>
        /// The page model of the page in front, once it is a TPageModel.
        /// </summary>
        public Task<TPageModel> Front<TPageModel>() where TPageModel : class =>
            Eventually(() => FrontPage?.BindingContext as TPageModel);

        /// <summary>
        /// Taps the main tab whose root page model is a TPageModel, and returns that page model.
        /// </summary>
        public async Task<TPageModel> SelectTab<TPageModel>() where TPageModel : class
        {
            await OnMain(() =>
            {
                var tabs = (TabbedPage)App.MainPage;
                tabs.CurrentPage = tabs.Children.First(tab => ((NavigationPage)tab).RootPage.BindingContext is TPageModel);
            });
            return await Front<TPageModel>();
        }

        /// <summary>
        /// Once Home has loaded, opens the More tab and taps the menu item with this Id; returns the
        /// More page model.
        /// </summary>
        public async Task<NavigationContainers.MorePageModel> TapMore(string id)
        {
            var home = await Front<Features.HomePageModel>();
            await Eventually(() => home.Button1 != null && !home.IsBusy);
            var more = await SelectTab<NavigationContainers.MorePageModel>();
            await Eventually(() => more.MenuItemTapCommand);
            more.MenuItemTapCommand.Execute(more.MenuItems.Single(x => x.Id == id));
            return more;
        }

        /// <summary>
        /// Waits until the app has printed the line (a browser, dialer, email or map stand-in's line).
        /// </summary>
        public Task<string> Printed(string line) => Eventually(() => Console.Output.Contains(line) ? line : null);

        /// <summary>
        /// Starts the app again on the same device, as the next start of the program.
        /// </summary>
        public void Restart(params string[] answers)
        {
            Console.Answer(answers);
            // A new process starts without the mapping configuration of the last one.
            AutoMapper.Mapper.Reset();
            App = MainLoop.IsMainThread ? HostStart.Start(Api.BaseAddress) : MainLoop.InvokeAsync(() => HostStart.Start(Api.BaseAddress)).Result;
        }

        /// <summary>
        /// Runs the action on the app's main thread, as a tap does, and waits for it.
        /// </summary>
        public static Task OnMain(Action action) => MainLoop.InvokeAsync(action);

        /// <summary>
        /// Waits until the probe, run on the main thread, gives a value other than default, and returns it.
        /// </summary>
        public static async Task<T> Eventually<T>(Func<T> probe, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                var value = await MainLoop.InvokeAsync(probe);
                if (!Equals(value, default(T)))
                    return value;
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("Not reached in time. Console:\n" + ScriptedConsole.Current?.Output);
                await Task.Delay(50);
            }
        }

        public Task<TPage> FrontPageOf<TPage>() where TPage : Page => Eventually(() => FrontPage as TPage);

        /// <summary>
        /// Stops the API stand-in and lets the app's calls that are still running fail against it,
        /// before the next test's device is set up.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await Api.DisposeAsync();
            await Task.Delay(300);
        }
    }

    /// <summary>
    /// Awaits a task and goes on on the app's main thread, whatever the awaiting code's own context.
    /// </summary>
    public readonly struct OnMainThread<T>
    {
        private readonly Task<T> _task;

        public OnMainThread(Task<T> task)
        {
            _task = task;
        }

        public Awaiter GetAwaiter() => new Awaiter(_task);

        public readonly struct Awaiter : System.Runtime.CompilerServices.INotifyCompletion
        {
            private readonly Task<T> _task;

            public Awaiter(Task<T> task)
            {
                _task = task;
            }

            public bool IsCompleted => false;

            public void OnCompleted(Action continuation) => _task.ContinueWith(_ => MainLoop.Post(continuation));

            public T GetResult() => _task.GetAwaiter().GetResult();
        }
    }
}
