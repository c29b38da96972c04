// Stand-in for Xamarin.Forms' platform layer (Xamarin.Forms.Platform.Android needs a device): Page.DisplayAlert/DisplayActionSheet/DisplayPromptAsync on the console. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenraLix.Stubs.FormsPlatform
{
    /// <summary>
    /// Answers the dialogs that pages send to the platform through MessagingCenter. Each prints its text to
    /// Console.Out, reads one line from Console.In (read at call time) and prints the outcome ("  -> ...").
    /// End of input (null) gives the cancel answer.
    /// </summary>
    internal static class ConsoleDialogs
    {
        static readonly object s_subscriber = new object();
        static readonly object s_gate = new object();

        public static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName, (page, args) => Alert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName, (page, args) => ActionSheet(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(s_subscriber, Page.PromptSignalName, (page, args) => Prompt(args));
        }

        static void Alert(AlertArguments args)
        {
            bool result;
            lock (s_gate)
            {
                TextWriter o = Console.Out;
                o.WriteLine("[alert] " + args.Title);
                WriteMessage(o, args.Message);
                o.WriteLine(args.Accept != null
                    ? "  choices: " + args.Accept + " | " + args.Cancel + "   (answer \"" + args.Accept + "\" or y/yes to accept)"
                    : "  choices: " + args.Cancel);
                // Reading blocks the thread that sent the alert until a line or end of input
                // arrives, whereas Android shows its dialog, returns at once and sets the result
                // when a button is tapped; the action sheet and prompt below block the same way.
                string answer = Console.In.ReadLine()?.Trim();
                result = answer != null && args.Accept != null
                    && (string.Equals(answer, args.Accept.Trim(), StringComparison.OrdinalIgnoreCase)
                        || string.Equals(answer, "y", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(answer, "yes", StringComparison.OrdinalIgnoreCase));
                o.WriteLine("  -> " + (result ? args.Accept : args.Cancel));
            }
            args.SetResult(result);
        }

        static void ActionSheet(ActionSheetArguments args)
        {
            string result;
            lock (s_gate)
            {
                TextWriter o = Console.Out;
                var choices = new List<string>(args.Buttons ?? Enumerable.Empty<string>());
                if (args.Destruction != null)
                {
                    choices.Add(args.Destruction);
                }
                if (args.Cancel != null)
                {
                    choices.Add(args.Cancel);
                }
                o.WriteLine("[action sheet] " + args.Title);
                for (int i = 0; i < choices.Count; i++)
                {
                    string note = choices[i] == args.Cancel && i == choices.Count - 1 ? "   (cancel)"
                        : choices[i] == args.Destruction ? "   (destruction)" : string.Empty;
                    o.WriteLine("  " + (i + 1) + ". " + choices[i] + note);
                }
                string answer = Console.In.ReadLine()?.Trim();
                result = args.Cancel;
                if (!string.IsNullOrEmpty(answer))
                {
                    if (int.TryParse(answer, out int number) && number >= 1 && number <= choices.Count)
                    {
                        result = choices[number - 1];
                    }
                    else
                    {
                        string match = choices.FirstOrDefault(c => string.Equals(c.Trim(), answer, StringComparison.OrdinalIgnoreCase));
                        if (match != null)
                        {
                            result = match;
                        }
                    }
                }
                o.WriteLine("  -> " + (result ?? "(cancel)"));
            }
            args.SetResult(result);
        }

        static void Prompt(PromptArguments args)
        {
            string result;
            lock (s_gate)
            {
                TextWriter o = Console.Out;
                o.WriteLine("[prompt] " + args.Title);
                WriteMessage(o, args.Message);
                if (!string.IsNullOrEmpty(args.Placeholder) || !string.IsNullOrEmpty(args.InitialValue))
                {
                    o.WriteLine("  (placeholder: " + args.Placeholder + ", initial: " + args.InitialValue + ")");
                }
                o.WriteLine("  choices: type the text for " + args.Accept + ", end of input for " + args.Cancel);
                // args.Keyboard is not used in this stub, whereas Android sets the input type of
                // its text field from it.
                string answer = Console.In.ReadLine();
                if (answer == null)
                {
                    result = null;
                }
                else
                {
                    result = answer.Length == 0 && args.InitialValue != null ? args.InitialValue : answer;
                    if (args.MaxLength >= 0 && result.Length > args.MaxLength)
                    {
                        result = result.Substring(0, args.MaxLength);
                    }
                }
                o.WriteLine("  -> " + (result == null ? args.Cancel : "\"" + result + "\""));
            }
            args.SetResult(result);
        }

        static void WriteMessage(TextWriter o, string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            foreach (string line in message.Replace("\r\n", "\n").Split('\n'))
            {
                o.WriteLine("  " + line);
            }
        }
    }
}
