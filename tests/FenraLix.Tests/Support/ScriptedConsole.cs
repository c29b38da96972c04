/*
 * Takes over the process console. Install makes a new instance current, queues the given answers,
 * points Console.In at it and sends Console.Out to a recorder that writes into a shared buffer.
 * ReadLine hands out queued answers in order, waiting up to five seconds for each, and Answer can
 * add more at any later time. Output returns a snapshot of everything printed so far.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;

namespace FenraLix.Tests.Support
{
    /// <summary>
    /// The console of a test: the answers that the app's prompts and dialogs read, in order, and
    /// everything the app prints. A prompt with no answer waits a while, then gets the end of input.
    /// </summary>
    public sealed class ScriptedConsole : TextReader
    {
        /// <summary>
        /// A blocking queue, so answers added on one thread can be taken by a prompt waiting on
        /// another.
        /// </summary>
        private readonly BlockingCollection<string> _answers = new BlockingCollection<string>();
        private readonly StringBuilder _output = new StringBuilder();

        public static ScriptedConsole Current { get; private set; }

        public static ScriptedConsole Install(params string[] answers)
        {
            var console = Current = new ScriptedConsole();
            console.Answer(answers);
            Console.SetIn(console);
            Console.SetOut(new Recorder(console._output));
            return console;
        }

        public void Answer(params string[] answers)
        {
            foreach (var answer in answers)
                _answers.Add(answer);
        }

        public string Output
        {
            // The read locks the same builder that every write locks, since the app may print from
            // several threads.
            get { lock (_output) return _output.ToString(); }
        }

        public override string ReadLine()
        {
            // Null is TextReader's end of input, so a prompt left unanswered sees the input end
            // after five seconds instead of blocking forever.
            return _answers.TryTake(out var answer, TimeSpan.FromSeconds(5)) ? answer : null;
        }

        private sealed class Recorder : StringWriter
        {
            private readonly StringBuilder _target;

            public Recorder(StringBuilder target)
            {
                _target = target;
            }

            public override void Write(char value)
            {
                lock (_target) _target.Append(value);
            }

            public override void Write(string value)
            {
                lock (_target) _target.Append(value);
            }

            public override void WriteLine(string value)
            {
                // Ends each line with a bare "\n" whatever the platform's line ending.
                lock (_target) _target.Append(value).Append('\n');
            }
        }
    }
}
