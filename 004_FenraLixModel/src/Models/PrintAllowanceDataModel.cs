/*
 * One allowance entry on a print account: description, date and amount, with the amount as decimal
 * so money values stay exact.
 */
using System;
using Newtonsoft.Json;

namespace FenraLix.Model.Models
{
    public class PrintAllowanceDataModel
    {
        [JsonProperty(PropertyName = "allowancedesc")]
        public string AllowanceDesc { get; set; }

        [JsonProperty(PropertyName = "allowancedate")]
        public DateTime AllowanceDate { get; set; }

        [JsonProperty(PropertyName = "allowanceamount")]
        public decimal AllowanceAmount { get; set; }
    }
}
