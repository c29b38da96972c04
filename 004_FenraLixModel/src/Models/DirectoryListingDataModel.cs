/*
 * One staff directory entry; a person has one Locations item for each place and one Positions item
 * for each role, and either list is null when its JSON field is missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One staff directory entry.
    /// </summary>
    public class DirectoryListingDataModel
    {
        [JsonProperty(PropertyName = "labelName")]
        public string LabelName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "locations")]
        public List<DirectoryLocationDataModel> Locations { get; set; }

        [JsonProperty(PropertyName = "positions")]
        public List<DirectoryPositionDataModel> Positions { get; set; }
    }
}
