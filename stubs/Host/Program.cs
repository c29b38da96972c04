// Stand-in for the Android host: starts the app against FENRALIX_API and runs until its input ends.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using FenraLix.Stubs.FormsPlatform;

namespace FenraLix.Stubs.Host
{
    public static class Program
    {
        public static void Main()
        {
            var input = new QueuedInput(Console.In);
            Console.SetIn(input);

            var api = Environment.GetEnvironmentVariable("FENRALIX_API") ?? "http://127.0.0.1:5080";
            // Not waited for: the start may already ask a question (the fingerprint), which the input below answers.
            MainLoop.Post(() => HostStart.Start(api));

            input.Pump();
            // The input has ended: give the app time to take the last answers and finish what they started.
            while (input.Pending > 0 && DateTime.UtcNow - input.LastRead < TimeSpan.FromSeconds(10))
                Thread.Sleep(200);
            Thread.Sleep(TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// The console's lines, read ahead so that the host knows when the input has ended; the app's
        /// dialogs take them in turn, and get null once they are used up.
        /// </summary>
        private class QueuedInput : TextReader
        {
            private readonly TextReader _source;
            private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();

            public QueuedInput(TextReader source)
            {
                _source = source;
            }

            public int Pending => _lines.Count;

            public DateTime LastRead { get; private set; } = DateTime.UtcNow;

            public void Pump()
            {
                string line;
                while ((line = _source.ReadLine()) != null)
                    _lines.Add(line);
                _lines.CompleteAdding();
            }

            public override string ReadLine()
            {
                LastRead = DateTime.UtcNow;
                return _lines.TryTake(out var line, Timeout.Infinite) ? line : null;
            }
        }
    }
}
