using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// One link of a location (UrlTypeCode ACCESSMAP or FLOORPLAN).
    /// </summary>
    public class LocationUrlDataModel
    {
        [JsonProperty(PropertyName = "urlTypeCode")]
        public string UrlTypeCode { get; set; }

        [JsonProperty(PropertyName = "url")]
        public Uri Url { get; set; }
    }
}
