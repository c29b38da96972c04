// Stand-in for Xamarin.Essentials.Launcher (a reference assembly off-device): prints "Launcher: <uri>".
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }
            Console.Out.WriteLine($"Launcher: {uri}");
            return Task.CompletedTask;
        }
    }
}
