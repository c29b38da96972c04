/*
 * Reply to a reservation request: the new booking id and any errors as one string.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingReserveResponseDataModel
    {
        [JsonProperty(PropertyName = "booking_id")]
        public string BookingId { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public string Errors { get; set; }
    }
}
