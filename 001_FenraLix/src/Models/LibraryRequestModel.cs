namespace FenraLix.Models
{
    /// <summary>
    /// Holds one library request and turns its Available flag into a status text.
    /// </summary>
    public class LibraryRequestModel
    {
        public string Title { get; set; }
        public string Location { get; set; }
        public bool Available { get; set; }
        public string StatusStr
        {
            get
            {
                // Only Available decides the status; Location is not used.
                return Available ? "Available for pickup" : "Requested";
            }
        }
    }
}
