/*
 * Limits for an advanced room search: the allowed durations and rooms and the earliest and latest
 * searchable dates.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingAdvSearchParamDataModel
    {
        [JsonProperty(PropertyName = "allowedsearchdurations")]
        public List<RoomBookingDurationDataModel> AllowedSearchDurations { get; set; }

        /// <summary>
        /// Both dates are non-nullable, so a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "minsearchdate")]
        public DateTime MinSearchDate { get; set; }

        [JsonProperty(PropertyName = "maxsearchdate")]
        public DateTime MaxSearchDate { get; set; }

        [JsonProperty(PropertyName = "allowedsearchrooms")]
        public List<RoomBookingRoomDataModel> AllowedSearchRooms { get; set; }
    }
}
