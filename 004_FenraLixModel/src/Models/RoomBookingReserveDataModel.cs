/*
 * Request body for reserving spaces: one start time, the booker's first name, last name and email,
 * and a list of spaces each with its id and end time; both times are plain strings, so the caller
 * must format them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingReserveDataModel
    {
        [JsonProperty(PropertyName = "start")]
        public string StartDateTime { get; set; }

        [JsonProperty(PropertyName ="fname")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName ="lname")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "bookings")]
        public List<RoomBookingReserveBookingDataModel> Bookings { get; set; }
    }

    /// <summary>
    /// A single space to book; it has no start of its own, so the parent's StartDateTime is the
    /// only start in the request.
    /// </summary>
    public class RoomBookingReserveBookingDataModel
    {
        [JsonProperty(PropertyName ="id")]
        public string SpaceId { get; set; }

        [JsonProperty(PropertyName = "to")]
        public string EndDateTime { get; set; }
    }
}
