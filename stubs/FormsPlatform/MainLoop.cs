// Stand-in for Xamarin.Forms' platform layer (Xamarin.Forms.Platform.Android needs a device): the device's UI
// thread. As on a phone, the app runs on one main thread whose SynchronizationContext brings each await back to it.
// See README.md.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace FenraLix.Stubs.FormsPlatform
{
    /// <summary>
    /// The main thread: a loop that runs what is posted to it, one item at a time.
    /// </summary>
    public static class MainLoop
    {
        static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
        static readonly MainThreadContext s_context = new MainThreadContext();
        static readonly Thread s_thread = StartThread();

        public static bool IsMainThread => Thread.CurrentThread == s_thread;

        public static void Post(Action action) => s_queue.Add(action);

        /// <summary>
        /// Runs the function on the main thread and gives back its result.
        /// </summary>
        public static Task<T> InvokeAsync<T>(Func<T> function)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }

        public static Task InvokeAsync(Action action) => InvokeAsync(() => { action(); return true; });

        static Thread StartThread()
        {
            var thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
            return thread;
        }

        static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(s_context);
            foreach (var action in s_queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // On a phone an exception that reaches the main loop ends the app; here it is printed.
                    Console.Error.WriteLine("[main] unhandled " + ex);
                }
            }
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => MainLoop.Post(() => callback(state));

            public override void Send(SendOrPostCallback callback, object state)
            {
                if (IsMainThread)
                    callback(state);
                else
                    InvokeAsync(() => callback(state)).Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
