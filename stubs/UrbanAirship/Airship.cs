// Stand-in for UrbanAirship (not served here): the members FenraLix calls. See README.md.
using System;
using System.IO;

namespace UrbanAirship.NETStandard
{
    public class Airship
    {
        private static readonly object Gate = new object();

        public static Airship Instance { get; } = new Airship();

        /// <summary>
        /// The push channel of this device: a GUID made on first use and kept in the device folder
        /// (FENRALIX_DEVICE_DIR, default a folder under the temp dir), so it stays across starts.
        /// </summary>
        public string ChannelId
        {
            get
            {
                lock (Gate)
                {
                    var file = Path.Combine(Xamarin.Essentials.DeviceFolder.Path, "airship-channel.txt");
                    if (File.Exists(file))
                    {
                        var stored = File.ReadAllText(file).Trim();
                        if (Guid.TryParse(stored, out _))
                        {
                            return stored;
                        }
                    }

                    var channel = Guid.NewGuid().ToString();
                    File.WriteAllText(file, channel);
                    return channel;
                }
            }
        }
    }
}
