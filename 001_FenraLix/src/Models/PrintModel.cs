/*
 * Holds print quota, balance and usage amounts with allowance and usage histories, plus date
 * strings formatted for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FenraLix.Enums;

namespace FenraLix.Models
{
    public class PrintModel
    {
        public decimal Quota { get; set; }
        public decimal Balance { get; set; }
        public decimal Usage { get; set; }
        public List<PrintAllowanceModel> AllowanceList { get; set; }
        public List<PrintUsageModel> UsageList { get; set; }
        /// <summary>
        /// False for a null list as well as an empty one, so callers can test for content without a
        /// separate null check.
        /// </summary>
        public bool UsageAvailable { get { return UsageList != null && UsageList.Count > 0; } }
        public bool AllowanceAvailable { get { return AllowanceList != null && AllowanceList.Count > 0; } }
    }

    public class PrintAllowanceModel
    {
        public string AllowanceDesc { get; set; }
        public DateTime AllowanceDate { get; set; }
        public decimal AllowanceAmount { get; set; }
        /// <summary>
        /// The invariant culture keeps month abbreviations in English whatever the device locale.
        /// The result is a two-digit day, a three-letter month and a four-digit year.
        /// </summary>
        public string AllowanceDateStr { get { return AllowanceDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture); } }
    }

    public class PrintUsageModel
    {
        public string UsageDesc { get; set; }
        public DateTime UsageDate { get; set; }
        public decimal UsageAmount { get; set; }
        /// <summary>
        /// Uses the same invariant "dd MMM yyyy" format as the allowance date.
        /// </summary>
        public string UsageDateStr { get { return UsageDate.ToString("dd MMM yyyy", CultureInfo.InvariantCulture); } }
    }
}
