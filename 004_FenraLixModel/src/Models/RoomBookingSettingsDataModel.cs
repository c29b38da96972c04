/*
 * Room-booking settings: days ahead bookings are allowed, default maximum booking minutes, and a
 * spaces URL; keys are PascalCase and some contain underscores.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class RoomBookingSettingsDataModel
    {
        [JsonProperty(PropertyName = "NumberDaysInFutureAllowed")]
        public int NumberDaysInFutureAllowed { get; set; }

        [JsonProperty(PropertyName = "Default_MaxBookingMinutes")]
        public int DefaultMaxBookingMinutes { get; set; }

        [JsonProperty(PropertyName = "LibCalSpaces_SpaceUrl")]
        public string LibCalSpacesSpaceUrl { get; set; }
    }
}
