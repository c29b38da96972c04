/*
 * One usage entry on a print account: description, date and a decimal amount.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PrintUsageDataModel
    {
        [JsonProperty(PropertyName = "usagedesc")]
        public string UsageDesc { get; set; }

        [JsonProperty(PropertyName = "usagedate")]
        public DateTime UsageDate { get; set; }

        [JsonProperty(PropertyName = "usageamount")]
        public decimal UsageAmount { get; set; }
    }
}
