/*
 * A print account summary: quota, balance and usage as decimals, with lists of allowance entries
 * and usage entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PrintDataModel
    {
        [JsonProperty(PropertyName = "quota")]
        public decimal Quota { get; set; }

        [JsonProperty(PropertyName = "balance")]
        public decimal Balance { get; set; }

        [JsonProperty(PropertyName = "usage")]
        public decimal Usage { get; set; }

        /// <summary>
        /// These lists stay null when the JSON omits their keys.
        /// </summary>
        [JsonProperty(PropertyName = "allowancelist")]
        public List<PrintAllowanceDataModel> AllowanceList { get; set; }

        [JsonProperty(PropertyName = "usagelist")]
        public List<PrintUsageDataModel> UsageList { get; set; }
    }
}
