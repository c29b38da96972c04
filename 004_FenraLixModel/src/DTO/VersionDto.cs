/*
 * Version number, allowed flag and device type for one app version, all as strings.
 */
namespace FenraLix.Model.DTO
{
    public class VersionDto
    {
        public string VersionNumber { get; set; }

        public string AllowedFlag { get; set; }

        public string DeviceType { get; set; }
    }
}
