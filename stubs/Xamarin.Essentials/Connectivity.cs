// Stand-in for Xamarin.Essentials.Connectivity (a reference assembly off-device): the device is online.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }
}
