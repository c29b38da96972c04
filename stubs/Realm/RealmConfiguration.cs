// Stand-in for Realm (not served here): the members FenraLix calls. See README.md.
using System;
using System.IO;

namespace Realms
{
    /// <summary>
    /// Names the database file. A relative path (or none: "default.realm") is taken inside the
    /// device folder (FENRALIX_DEVICE_DIR, default a folder under the temp dir).
    /// </summary>
    public class RealmConfiguration
    {
        public RealmConfiguration(string optionalPath = null)
        {
            var path = string.IsNullOrEmpty(optionalPath) ? "default.realm" : optionalPath;
            DatabasePath = Path.GetFullPath(Path.IsPathRooted(path) ? path : Path.Combine(DeviceFolder(), path));
        }

        public string DatabasePath { get; }

        private static string DeviceFolder()
        {
            var dir = Environment.GetEnvironmentVariable("FENRALIX_DEVICE_DIR");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Path.GetTempPath(), "fenralix-device");
            }
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
