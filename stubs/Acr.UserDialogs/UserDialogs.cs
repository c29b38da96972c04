// Stand-in for Acr.UserDialogs (not served here): the members FenraLix calls. See README.md.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ConsoleUserDialogs();
    }

    /// <summary>
    /// Dialogs on the console: the text goes to Console.Out and the answer is read from Console.In
    /// when the dialog is shown.
    /// </summary>
    internal class ConsoleUserDialogs : IUserDialogs
    {
        private const string DefaultOk = "Ok";
        private const string DefaultCancel = "Cancel";

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            WriteHeader("Alert", title, message);
            Console.Out.WriteLine($"[{okText ?? DefaultOk}] (press Enter)");
            Console.Out.Flush();
            Console.In.ReadLine();
            return Task.CompletedTask;
        }

        /// <summary>
        /// True when the answer is the OK text (any case), "y" or "yes"; anything else, or the end of
        /// the input, is the cancel answer.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            var ok = okText ?? DefaultOk;
            WriteHeader("Confirm", title, message);
            Console.Out.WriteLine($"[{ok}] / [{cancelText ?? DefaultCancel}] (y/n)");
            Console.Out.Flush();

            var answer = Console.In.ReadLine()?.Trim();
            var confirmed = answer != null
                && (string.Equals(answer, ok, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(answer, "y", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(answer, "yes", StringComparison.OrdinalIgnoreCase));
            return Task.FromResult(confirmed);
        }

        private static void WriteHeader(string kind, string title, string message)
        {
            Console.Out.WriteLine(string.IsNullOrEmpty(title) ? $"{kind}:" : $"{kind}: {title}");
            Console.Out.WriteLine(message);
        }
    }
}
