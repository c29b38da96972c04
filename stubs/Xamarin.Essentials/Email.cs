// Stand-in for Xamarin.Essentials.Email (a reference assembly off-device): prints "Email: to=<addresses> subject=<subject>".
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        /// <summary>
        /// Body is ignored and no mail app opens, while Xamarin.Essentials opens the device's mail
        /// composer.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            Console.Out.WriteLine($"Email: to={string.Join(";", message.To ?? new List<string>())} subject={message.Subject}");
            return Task.CompletedTask;
        }
    }
}
