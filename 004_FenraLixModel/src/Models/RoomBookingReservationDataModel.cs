/*
 * An existing reservation: booking id, start and end as DateTime, and the booked item's name; the
 * keys fromdate and todate map to FromDateTime and ToDateTime.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingReservationDataModel
    {
        [JsonProperty(PropertyName = "booking_id")]
        public string BookingId { get; set; }

        [JsonProperty(PropertyName = "fromdate")]
        public DateTime FromDateTime { get; set; }

        [JsonProperty(PropertyName = "todate")]
        public DateTime ToDateTime { get; set; }

        [JsonProperty(PropertyName = "itemname")]
        public string ItemName { get; set; }
    }
}
