/*
 * Holds one library loan, keeping the due date as text and reformatting it for display.
 */
using System;
using System.Globalization;

namespace FenraLix.Models
{
    public class LibraryLoanModel
    {
        public string Title { get; set; }
        public string DueDate { get; set; }

        public string DueDateStr
        {
            get
            {
                // Parses with the current culture and reformats to day, English abbreviated month
                // and year. Text that cannot be parsed, or null, gives an empty string.
                if (DateTime.TryParse(DueDate, out var dt))
                {
                    return dt.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
                }
                return "";
            }
        }
    }
}
