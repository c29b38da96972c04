/*
 * Result of cancelling one booking: its id, whether it was cancelled, and an error text, with the
 * id read from the snake_case key booking_id.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingCancellationDataModel
    {
        [JsonProperty(PropertyName = "booking_id")]
        public string BookingId { get; set; }

        [JsonProperty(PropertyName = "cancelled")]
        public bool Cancelled { get; set; }

        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }
    }
}
