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
            DatabasePath = Path.GetFullPath(Path.IsPathRooted(path) ? path : Path.Combine(Xamarin.Essentials.DeviceFolder.Path, path));
        }

        public string DatabasePath { get; }
    }
}
