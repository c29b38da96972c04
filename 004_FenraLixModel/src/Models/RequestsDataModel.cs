/*
 * Newtonsoft.Json fills RequestItems from the requestItems array; when that key is absent the list
 * stays null, not empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A patron's requests.
    /// </summary>
    public class RequestsDataModel
    {
        [JsonProperty(PropertyName = "requestItems")]
        public List<RequestDataItemModel> RequestItems { get; set; }
    }
}
