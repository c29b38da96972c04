/*
 * Holds library patron details as received, with no derived values.
 */
namespace FenraLix.Models
{
    public class LibraryPatronModel
    {
        public string PatronId { get; set; }
        public string DisplayName { get; set; }
        public string PatronGroupId { get; set; }
        public string ExpiryDate { get; set; }

    }
}
