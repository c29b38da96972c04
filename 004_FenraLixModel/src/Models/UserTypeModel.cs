/*
 * JSON form of the user profile with the same members as UserTypeDto; the keys type and
 * studentcohort map to UserType and StudentCohortFlag.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class UserTypeModel
    {
        [JsonProperty(PropertyName = "username")]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string UserType { get; set; }

        [JsonProperty(PropertyName = "userid")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "studentcohort")]
        public string StudentCohortFlag { get; set; }

        /// <summary>
        /// The setter is internal, but the JsonProperty attribute still lets Newtonsoft.Json set it
        /// while deserializing.
        /// </summary>
        [JsonProperty(PropertyName = "displayname")]
        public string DisplayName { get; internal set; }

        [JsonProperty(PropertyName = "canemulate")]
        public bool CanEmulate { get; set; }
    }
}
