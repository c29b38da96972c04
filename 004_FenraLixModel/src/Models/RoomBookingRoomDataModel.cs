/*
 * A bookable space: id, name, description, image link, capacity, accessibility, form id, next
 * availability, restriction flag and link, and its time slots.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingRoomDataModel
    {
        /// <summary>
        /// The key id maps to SpaceId, the same naming RoomBookingReserveBookingDataModel uses, so
        /// the value can be copied into a reservation entry.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string SpaceId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "image")]
        public string ImageUrl { get; set; }

        [JsonProperty(PropertyName = "capacity")]
        public int Capacity { get; set; }

        [JsonProperty(PropertyName = "isaccessible")]
        public bool IsAccessible { get; set; }

        [JsonProperty(PropertyName = "formid")]
        public string FormId { get; set; }

        /// <summary>
        /// NextAvailable is a string, so no date parsing happens here.
        /// </summary>
        [JsonProperty(PropertyName = "nextavailable")]
        public string NextAvailable { get; set; }

        [JsonProperty(PropertyName = "isrestricted")]
        public bool IsRestricted { get; set; }

        [JsonProperty(PropertyName = "restrictedroomurl")]
        public string RestrictedRoomUrl { get; set; }

        [JsonProperty(PropertyName = "bookingtimeslots")]
        public List<RoomBookingTimeSlotDataModel> BookingTimeSlots { get; set; }
    }
}
