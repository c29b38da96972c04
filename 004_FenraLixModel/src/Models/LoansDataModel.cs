/*
 * Wraps the loan list under the JSON key loanItems; the list is null when absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    /// <summary>
    /// A patron's loans.
    /// </summary>
    public class LoansDataModel
    {
        [JsonProperty(PropertyName = "loanItems")]
        public List<LoanDataItemModel> LoanItems { get; set; }
    }
}
