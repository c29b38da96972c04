/*
 * Holds one staff directory entry with its email, locations and positions, plus flags showing
 * whether email and locations exist.
 */
using System.Collections.Generic;

namespace FenraLix.Models
{
    public class DirectoryListingModel
    {
        public string LabelName { get; set; }
        public string Email { get; set; }
        public List<DirectoryLocationModel> Locations { get; set; }
        public List<DirectoryPositionModel> Positions { get; set; }

        public bool EmailAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.Email);
            }
        }

        public bool LocationsAvail
        {
            get
            {
                // Non-null and non-empty is enough; unlike the course contact check, the entries'
                // phones are not inspected.
                return this.Locations != null && this.Locations.Count > 0;
            }
        }
    }
}
