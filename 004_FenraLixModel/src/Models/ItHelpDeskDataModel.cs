/*
 * Content of the IT help desk page: display texts, two links, a phone number and an email address
 * of the kinds ContactActions takes.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class ItHelpDeskDataModel
    {
        [JsonProperty(PropertyName = "askItUrl")]
        public string AskItUrl { get; set; }

        [JsonProperty(PropertyName = "openText")]
        public string OpenText { get; set; }

        [JsonProperty(PropertyName = "alertText")]
        public string AlertText { get; set; }

        /// <summary>
        /// The phone number is kept as text, so leading zeros and symbols survive deserialisation.
        /// </summary>
        [JsonProperty(PropertyName = "phoneNo")]
        public string PhoneNo { get; set; }

        [JsonProperty(PropertyName = "logCallOnlineUrl")]
        public string LogCallOnlineUrl { get; set; }

        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }
    }
}
