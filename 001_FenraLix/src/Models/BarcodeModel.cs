/*
 * Holds the student card identifier passed to barcode display.
 */
namespace FenraLix.Models
{
    public class BarcodeModel
    {
        public string StudentCardId { get; set; }
    }
}
