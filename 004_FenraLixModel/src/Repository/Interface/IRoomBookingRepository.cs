/*
 * Declares the asynchronous room booking operations: listing locations and settings, searching
 * rooms, reading one room, and making, listing and cancelling bookings. Every method returns a
 * Task, so callers await each result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
    public interface IRoomBookingRepository
    {
        Task<List<RoomBookingLocationDataModel>> GetLocations();

        /// <summary>
        /// Category identifiers arrive as one string, not a collection, together with the flag for
        /// including restricted rooms.
        /// </summary>
        Task<RoomBookingAdvSearchParamDataModel> GetAdvSearchParamaters(string categoryIds, bool incRestrictedRooms);

        Task<RoomBookingSettingsDataModel> GetRoomBookingSettings();

        Task<List<RoomBookingRoomDataModel>> GetRoomBookingSearchResults(string locationIds, bool incRestrictedRooms);

        /// <summary>
        /// Date, time and duration are passed as strings, so their format is left to the
        /// implementation.
        /// </summary>
        Task<List<RoomBookingRoomDataModel>> GetRoomBookingAdvSearchResults(string locationIds, bool incRestrictedRooms, string datetime, string duration, string room, bool roomIsRestricted);

        Task<RoomBookingRoomDataModel> GetRoomBookingRoomData(string roomId, string datetime);

        Task<RoomBookingReserveResponseDataModel> MakeBooking(RoomBookingReserveDataModel payload);

        Task<List<RoomBookingReservationDataModel>> GetReservations(string email);

        Task<RoomBookingCancellationDataModel> CancelBooking(string bookingId);

		Task<RoomBookingShowLibCalModel> GetLibCalSwitchFlag();
	}
}
