/*
 * Shared JSON envelope holding a campus list, a pool list and one pool-info object; all three
 * IPCFinderRepository calls return this type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PCFinderDataModel
    {
        [JsonProperty(PropertyName = "campus")]
        public List<PCFinderCampusDataModel> Campuses { get; set; }

        [JsonProperty(PropertyName = "pool")]
        public List<PCFinderPoolDataModel> Pools { get; set; }

        [JsonProperty(PropertyName = "poolinfo")]
        public PCFinderPoolInfoDataModel PoolInfo { get; set; }
    }
}
