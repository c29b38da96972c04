// Stand-in for Xamarin.Essentials.Email (a reference assembly off-device): prints "Email: to=<addresses> subject=<subject>".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public EmailMessage()
        {
        }

        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            To = to?.ToList() ?? new List<string>();
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<string> Cc { get; set; } = new List<string>();

        public List<string> Bcc { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            var line = $"Email: to={string.Join(";", message.To ?? new List<string>())}";
            if (message.Cc != null && message.Cc.Count > 0)
            {
                line += $" cc={string.Join(";", message.Cc)}";
            }
            if (message.Bcc != null && message.Bcc.Count > 0)
            {
                line += $" bcc={string.Join(";", message.Bcc)}";
            }
            line += $" subject={message.Subject}";
            Console.Out.WriteLine(line);
            return Task.CompletedTask;
        }
    }
}
