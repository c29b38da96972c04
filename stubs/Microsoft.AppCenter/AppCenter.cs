// Stand-in for Microsoft.AppCenter (crash and analytics reporting service, not reachable here): what it
// would send is printed to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? "" : " " + string.Join(", ", properties.Select(x => $"{x.Key}={x.Value}"));
            Console.WriteLine($"[appcenter] error {exception.GetType().Name}: {exception.Message}{details}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Console.WriteLine($"[appcenter] event {name}");
        }
    }
}
