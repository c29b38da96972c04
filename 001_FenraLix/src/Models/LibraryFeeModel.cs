/*
 * Holds one library fee with its amount, balance and applied date, plus a formatted date string.
 */
using System;
using System.Globalization;

namespace FenraLix.Models
{
    public class LibraryFeeModel
    {
        public double Amount { get; set; }
        public double Balance { get; set; }
        public string Title { get; set; }
        public DateTime DateApplied { get; set; }

        public string StrDateApplied
        {
            get
            {
                // The invariant culture gives a two-digit day, an English abbreviated month and a
                // four-digit year.
                return this.DateApplied.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
            }
        }
    }
}
