// Stand-in for Xamarin.Forms' platform layer (Xamarin.Forms.Platform.Android needs a device): the device folder. See README.md.
using System;
using System.IO;

namespace FenraLix.Stubs.FormsPlatform
{
    /// <summary>The "device" storage: FENRALIX_DEVICE_DIR, or a folder under the temp dir. Created on first use.</summary>
    internal static class DeviceFolder
    {
        public static string Path
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("FENRALIX_DEVICE_DIR");
                if (string.IsNullOrWhiteSpace(dir))
                {
                    dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fenralix-device");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
