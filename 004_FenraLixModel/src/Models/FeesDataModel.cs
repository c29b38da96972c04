/*
 * Wraps the fee list under the JSON key feesItems; the list is null when absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A patron's fees.
    /// </summary>
    public class FeesDataModel
    {
        [JsonProperty(PropertyName = "feesItems")]
        public List<FeesDataItemModel> FeesItems { get; set; }
    }
}
