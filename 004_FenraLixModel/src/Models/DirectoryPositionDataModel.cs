/*
 * One role of a staff member, held in DirectoryListingDataModel.Positions.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A staff member's position.
    /// </summary>
    public class DirectoryPositionDataModel
    {
        [JsonProperty(PropertyName = "positionTitle")]
        public string PositionTitle { get; set; }

        [JsonProperty(PropertyName = "orgUnit2")]
        public string OrgUnit2 { get; set; }
    }
}
