/*
 * Groups the texts and links for campus security together with the list of locations it covers.
 */
using System.Collections.Generic;

namespace FenraLix.Models
{
    public class CampusSecurityModel
    {
        public string SafeZoneText { get; set; }
        public string SafeZoneUrl { get; set; }
        public string UniSafeEscortText { get; set; }
        public string UniSafeEscortUrl { get; set; }
        public List<CampusSecurityLocationModel> Locations { get; set; }
    }
}
