/*
 * One time slot cell of a room: its cell id, start time, and whether it is available.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingTimeSlotDataModel
    {
        [JsonProperty(PropertyName ="slotcellid")]
        public string SlotCellId { get; set; }

        [JsonProperty(PropertyName ="cellstartdatetime")]
        public DateTime CellStartDateTime { get; set; }

        [JsonProperty(PropertyName = "isavailable")]
        public bool IsAvailable { get; set; }
    }
}
