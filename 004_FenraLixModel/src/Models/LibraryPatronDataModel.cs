/*
 * A library patron as one JSON object that nests loans, requests and fees, each a wrapper object
 * holding its own list.
 */
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A library patron with loans, requests and fees.
    /// </summary>
    public class LibraryPatronDataModel
    {
        [JsonProperty(PropertyName = "patronId")]
        public string PatronId { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "patronGroupId")]
        public string PatronGroupId { get; set; }

        /// <summary>
        /// ExpiryDate stays text and is not parsed into a DateTime during deserialisation.
        /// </summary>
        [JsonProperty(PropertyName = "expiryDate")]
        public string ExpiryDate { get; set; }

        /// <summary>
        /// Each nested part is null when its JSON field is missing.
        /// </summary>
        [JsonProperty(PropertyName = "loans")]
        public LoansDataModel Loans { get; set; }

        [JsonProperty(PropertyName = "requests")]
        public RequestsDataModel Requests { get; set; }

        [JsonProperty(PropertyName = "fees")]
        public FeesDataModel Fees { get; set; }
    }
}
