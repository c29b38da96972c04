/*
 * Holds the contact texts, phone number, email address and links shown on the IT help desk screen.
 */
namespace FenraLix.Models
{
    public class ItHelpDeskModel
    {
        public string AskItUrl { get; set; }
        public string OpenText { get; set; }
        public string AlertText { get; set; }
        public string PhoneNo { get; set; }
        public string LogCallOnlineUrl { get; set; }
        public string EmailAddress { get; set; }
    }
}
