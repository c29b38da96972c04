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

        public static async Task<AppSession> Start(params string[] answers)
        {
            TestDevice.Reset();
            var session = new AppSession(await ApiServer.StartAsync(), ScriptedConsole.Install(answers));
            session.Restart();
            return session;
        }

        /// <summary>
        /// Starts the app again on the same device, as the next start of the program.
        /// </summary>
        public void Restart(params string[] answers)
        {
            Console.Answer(answers);
            // A new process starts without the mapping configuration of the last one.
            AutoMapper.Mapper.Reset();
            App = HostStart.Start(Api.BaseAddress);
        }

        /// <summary>
        /// Waits until the probe gives a value other than default, and returns it.
        /// </summary>
        public static async Task<T> Eventually<T>(Func<T> probe, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                var value = probe();
                if (!Equals(value, default(T)))
                    return value;
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("Not reached in time. Console:\n" + ScriptedConsole.Current?.Output);
                await Task.Delay(50);
            }
        }

        public Task<TPage> FrontPageOf<TPage>() where TPage : Page => Eventually(() => FrontPage as TPage);

        public async ValueTask DisposeAsync()
        {
            await Api.DisposeAsync();
        }
    }
}
