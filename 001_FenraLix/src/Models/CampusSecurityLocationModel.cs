/*
 * Holds one campus security location, with a flag for whether it has GPS coordinates.
 */
namespace FenraLix.Models
{
    public class CampusSecurityLocationModel
    {
        public string CampusCode { get; set; }
        public string CampusTitle { get; set; }
        public string LocationLine1 { get; set; }
        public string LocationLine2 { get; set; }
        public string GPSCoords { get; set; }

        /// <summary>
        /// Any non-empty string counts; the coordinates are not parsed.
        /// </summary>
        public bool HasGPSCoords
        {
            get
            {
                return !string.IsNullOrEmpty(this.GPSCoords);
            }
        }
    }
}
