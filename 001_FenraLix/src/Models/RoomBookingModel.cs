/*
 * Models room booking data: campus location filters, advanced-search limits, reservations,
 * cancellation and reservation requests and responses, rooms with time slots, allowed durations,
 * settings and a search selection. A reservation builds its display strings from its start and end
 * times. It decides whether a booking has begun by comparing its start with the current time in a
 * fixed zone. Reservation request start and end times are held as strings, not DateTime values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FenraLix.Models
{
    public class RoomBookingLocationModel
    {
        public string CampusCode { get; set; }
        public string CampusName { get; set; }
        public string LocationIds { get; set; }
        public string CategoryIds { get; set; }
    }

    public class RoomBookingAdvSearchParamModel
    {
        public List<RoomBookingAllowedDurationModel> AllowedSearchDurations { get; set; }
        public DateTime MinSearchDate { get; set; }
        public DateTime MaxSearchDate { get; set; }
        public List<RoomBookingRoomModel> AllowedSearchRooms { get; set; }
    }

    public class RoomBookingReservationModel
    {
        public string BookingId { get; set; }
        public DateTime FromDateTime { get; set; }
        public DateTime ToDateTime { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// Both ends use a 12-hour clock. For example, 09:00 to 10:30 gives "09.00 AM - 10.30 AM".
        /// The date is shown separately through DateDayStr and DateMonthStr.
        /// </summary>
        public string FromToDateTimeStr { get { return $"{FromDateTime.ToString("hh.mm tt", CultureInfo.InvariantCulture)} - {ToDateTime.ToString("hh.mm tt", CultureInfo.InvariantCulture)}"; } }
        public string DateDayStr { get { return FromDateTime.ToString("dd", CultureInfo.InvariantCulture); } }
        public string DateMonthStr { get { return FromDateTime.ToString("MMM", CultureInfo.InvariantCulture); } }
        /// <summary>
        /// Converts the current UTC time to Australia/Adelaide time and compares FromDateTime with
        /// it, so FromDateTime is treated as that zone's wall-clock time. A start exactly equal to
        /// now is not in progress. ToDateTime is not consulted, so any past start returns true.
        /// </summary>
        public bool BookingInProgress
        {
            get
            {
                DateTime setTime = DateTime.UtcNow;
                // The IANA zone id must exist on the running platform, or FindSystemTimeZoneById
                // throws TimeZoneNotFoundException.
                DateTime utcConverted = TimeZoneInfo.ConvertTimeFromUtc(setTime, TimeZoneInfo.FindSystemTimeZoneById("Australia/Adelaide"));
                if (FromDateTime < utcConverted)
                {
                    return true;
                }
                return false;
            }
        }
    }

    public class RoomBookingCancellationModel
    {
        public string BookingId { get; set; }
        public bool Cancelled { get; set; }
        public string Error { get; set; }
    }

    public class RoomBookingReserveModel
    {
        public string StartDateTime { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public List<RoomBookingReserveBookingModel> Bookings { get; set; }
    }

    public class RoomBookingReserveBookingModel
    {
        public string SpaceId { get; set; }
        public string EndDateTime { get; set; }
    }

    public class RoomBookingReserveResponseModel
    {
        public string BookingId { get; set; }
        public string Errors { get; set; }
    }

    public class RoomBookingRoomModel
    {
        public string SpaceId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public int Capacity { get; set; }
        public string NextAvailable { get; set; }
        public bool IsAvailableNow { get; set; }
        public bool IsAccessible { get; set; }

        public bool IsRestricted { get; set; }
        public string RestrictedRoomUrl { get; set; }

        public List<RoomBookingTimeSlotModel> BookingTimeSlots { get; set; }
    }

    public class RoomBookingTimeSlotModel
    {
        public string SlotCellId { get; set; }
        public DateTime CellStartDateTime { get; set; }
        public bool IsAvailable { get; set; }
        /// <summary>
        /// Display text follows IsAvailable directly, with no separate stored text.
        /// </summary>
        public string AvailabilityText { get { return IsAvailable ? "Available" : "Unavailable"; }  } 
    }

    public class RoomBookingAllowedDurationModel
    {
        public int Minutes { get; set; }
        public string Text { get; set; }
        public bool IsSelected { get; set;  }
    }

    public class RoomBookingSettingsModel
    {
        public int NumberDaysInFutureAllowed { get; set; }
        public int DefaultMaxBookingMinutes { get; set; }
        public string LibCalSpacesSpaceUrl { get; set; }
    }

    public class RoomBookingSearchSelectModel
    {
        public string SpaceId { get; set; }
        public string CampusName { get; set; }
        public bool AdvSearch { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Null means the search carries no duration.
        /// </summary>
        public int? Duration { get; set; }
    }
}
