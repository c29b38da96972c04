/*
 * A room-booking location: campus code and name, with location ids and category ids each held in
 * one string rather than a list.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingLocationDataModel
    {
        [JsonProperty(PropertyName = "campuscode")]
        public string CampusCode { get; set; }

        [JsonProperty(PropertyName = "campusname")]
        public string CampusName { get; set; }

        [JsonProperty(PropertyName = "locationids")]
        public string LocationIds { get; set; }

        [JsonProperty(PropertyName = "categoryids")]
        public string CategoryIds { get; set; }
    }
}
