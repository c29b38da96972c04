// Stand-in for the device's storage (Xamarin.Essentials is a reference assembly off-device): the folder
// that holds what a phone keeps between starts. FENRALIX_DEVICE_DIR, default a folder under the temp dir.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class DeviceFolder
    {
        public static string Path
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("FENRALIX_DEVICE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fenralix-device");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
