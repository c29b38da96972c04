// Stand-in for Xamarin.Essentials.PhoneDialer (a reference assembly off-device): prints "PhoneDialer: <number>".
using System;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            Console.Out.WriteLine($"PhoneDialer: {number}");
        }
    }
}
