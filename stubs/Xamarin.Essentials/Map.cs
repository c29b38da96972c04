// Stand-in for Xamarin.Essentials.Map (a reference assembly off-device): prints "Map: <latitude>,<longitude> <name>".
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public enum NavigationMode
    {
        None = 0,
        Default = 1
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; } = string.Empty;

        public NavigationMode NavigationMode { get; set; } = NavigationMode.None;
    }

    public static class Map
    {
        /// <summary>
        /// NavigationMode is ignored and no maps app opens, while Xamarin.Essentials launches the
        /// platform's maps app at the location.
        /// </summary>
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var at = string.Format(CultureInfo.InvariantCulture, "{0},{1}", location.Latitude, location.Longitude);
            Console.Out.WriteLine(string.IsNullOrEmpty(options.Name) ? $"Map: {at}" : $"Map: {at} {options.Name}");
            return Task.CompletedTask;
        }
    }
}
