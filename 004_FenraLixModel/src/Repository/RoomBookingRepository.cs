/*
 * Drives the room booking flow against the REST service. It loads locations, search parameters and
 * settings; searches rooms by location or by one room's next availability; reads one room; makes
 * and cancels reservations; lists a user's reservations; and reads the libcalswitch flag. Unlike
 * the other repositories, every method here calls ExecuteAsync with no resilience strategy. Each
 * method still registers its request on the shared client with SetRequestUrlHeaders before
 * executing, and logs and rethrows any exception from the execute step.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using FenraLix.Core.Factory;
using FenraLix.Core.Util;
using FenraLix.Model.Models;
using FenraLix.Model.Repository.Interface;

namespace FenraLix.Model.Repository
{
    public class RoomBookingRepository : IRoomBookingRepository
    {
        private readonly FenraLixRestClient _client = null;
        private readonly IClientFactory _clientFactory = null;
        public RoomBookingRepository(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
            _client = _clientFactory.Create<FenraLixRestClient>()
                as FenraLixRestClient;
        }


		public async Task<List<RoomBookingLocationDataModel>> GetLocations()
        {
            RestRequest request = new RestRequest("roombooking/locations", Method.GET);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				// SetRequestUrlHeaders ran above, outside the try, so the request the client runs
				// here is the one just built; swapping these two steps would execute without it.
				var response = await _client.ExecuteAsync<List<RoomBookingLocationDataModel>>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<List<RoomBookingLocationDataModel>>(ex);
            }
        }

		public async Task<RoomBookingAdvSearchParamDataModel> GetAdvSearchParamaters(string categoryIds, bool incRestrictedRooms)
		{
			RestRequest request = new RestRequest("roombooking/searchparams/{categoryids}/{increstrictedrooms}", Method.GET);
			// categoryIds goes into the path as a single segment, so a caller with several ids
			// must already have joined them into one string.
			request.AddUrlSegment("categoryids", categoryIds);
			// The bool is turned into text for the path, so true gives
			// roombooking/searchparams/{ids}/True.
			request.AddUrlSegment("increstrictedrooms", incRestrictedRooms);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				var response = await _client.ExecuteAsync<RoomBookingAdvSearchParamDataModel>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<RoomBookingAdvSearchParamDataModel>(ex);
            }
		}

		public async Task<RoomBookingSettingsDataModel> GetRoomBookingSettings()
        {
            RestRequest request = new RestRequest("roombooking/settings", Method.GET);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				var response = await _client.ExecuteAsync<RoomBookingSettingsDataModel>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<RoomBookingSettingsDataModel>(ex);
            }
        }

		public async Task<List<RoomBookingRoomDataModel>> GetRoomBookingSearchResults(string locationIds, bool incRestrictedRooms)
		{
            // This is the same route as the non-room branch of GetRoomBookingAdvSearchResults, but
            // without the datetime and duration query values.
            RestRequest request = new RestRequest("roombooking/locations/{locationids}/rooms/{increstrictedrooms}", Method.GET);
			request.AddUrlSegment("locationids", locationIds);
			request.AddUrlSegment("increstrictedrooms", incRestrictedRooms);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				var response = await _client.ExecuteAsync<List<RoomBookingRoomDataModel>>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<List<RoomBookingRoomDataModel>>(ex);
            }
		}

		public async Task<List<RoomBookingRoomDataModel>> GetRoomBookingAdvSearchResults(string locationIds, bool incRestrictedRooms, 
			string datetime, string duration, string room, bool roomIsRestricted)
        {
            // Resource and Method are set in the branches below instead of in the constructor,
            // because the route depends on room.
            RestRequest request = new RestRequest();

            // A null or empty room selects the location search; any other value asks for that one
            // room's next availability.
            if(!string.IsNullOrEmpty(room)) 
            {
                request.Resource = "roombooking/rooms/{roomid}/nextavail";
                request.Method = Method.GET;
                request.AddUrlSegment("roomid", room);
                // For a GET request these parameters go into the query string. For example, room
                // "R5", roomIsRestricted false, datetime d and duration 30 give
                // roombooking/rooms/R5/nextavail?isrestricted=False&datetime=d&duration=30. Here
                // the restricted flag is the room's own, not incRestrictedRooms, which this branch
                // does not use.
                request.AddParameter("isrestricted", roomIsRestricted.ToString());
                request.AddParameter("datetime", datetime);
                request.AddParameter("duration", duration);
            }else{
                request.Resource = "roombooking/locations/{locationids}/rooms/{increstrictedrooms}";
                request.Method = Method.GET;
                request.AddUrlSegment("locationids", locationIds);
                // locationIds and incRestrictedRooms are used only in this branch, while datetime
                // and duration are sent as query values in both branches.
                request.AddUrlSegment("increstrictedrooms", incRestrictedRooms);
				request.AddParameter("datetime", datetime);
				request.AddParameter("duration", duration);
            }

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteAsync<List<RoomBookingRoomDataModel>>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<List<RoomBookingRoomDataModel>>(ex);
            }
        }

		public async Task<RoomBookingRoomDataModel> GetRoomBookingRoomData(string roomId, string datetime)
        {
            RestRequest request = new RestRequest("roombooking/rooms/{roomid}", Method.GET);
            request.AddUrlSegment("roomid", roomId);
            // datetime is a query value, not a path segment; roomId "R5" gives
            // roombooking/rooms/R5?datetime=...
            request.AddParameter("datetime", datetime);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				var response = await _client.ExecuteAsync<RoomBookingRoomDataModel>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<RoomBookingRoomDataModel>(ex);
            }
        }

		public async Task<RoomBookingReserveResponseDataModel> MakeBooking(RoomBookingReserveDataModel payload)
        {
            RestRequest request = new RestRequest("roombooking/reserve", Method.POST);

            string requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(payload);
            // The payload is serialised with Newtonsoft.Json and sent as the raw body.
            // AddParameter with ParameterType.RequestBody takes its first argument as the content
            // type, here application/json.
            request.AddParameter("application/json", requestBody, ParameterType.RequestBody);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				var response = await _client.ExecuteAsync<RoomBookingReserveResponseDataModel>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                // Awaiting Task.FromException rethrows ex, so a failed reservation reaches the
                // caller as the original exception after it has been logged.
                return await Task.FromException<RoomBookingReserveResponseDataModel>(ex);
            }
        }

		public async Task<List<RoomBookingReservationDataModel>> GetReservations(string email)
        {
            RestRequest request = new RestRequest("roombooking/reservations/{email}", Method.GET);
            // The email value becomes a path segment rather than a query value, so it is part of
            // the route the server matches.
            request.AddUrlSegment("email", email);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteAsync<List<RoomBookingReservationDataModel>>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<List<RoomBookingReservationDataModel>>(ex);
            }        
        }

		public async Task<RoomBookingCancellationDataModel> CancelBooking(string bookingId)
        {
            RestRequest request = new RestRequest("roombooking/cancel", Method.POST);

            // Serialising a bare string produces a JSON string literal, so bookingId abc is sent
            // as the body "abc" with its quotes, and a null id gives the body null.
            string requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(bookingId);
            request.AddParameter("application/json", requestBody, ParameterType.RequestBody);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
				var response = await _client.ExecuteAsync<RoomBookingCancellationDataModel>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<RoomBookingCancellationDataModel>(ex);
            }
        }

        public async Task<RoomBookingShowLibCalModel> GetLibCalSwitchFlag()
        {
            RestRequest request = new RestRequest("roombooking/libcalswitch", Method.GET);

            await _client.SetRequestUrlHeaders(request, "1.0");

            try
            {
                var response = await _client.ExecuteAsync<RoomBookingShowLibCalModel>();
                return response;
            }
            catch (Exception ex)
            {
                AppCenterLogging.TrackError(ex);
                return await Task.FromException<RoomBookingShowLibCalModel>(ex);
            }
        }
    }
}
