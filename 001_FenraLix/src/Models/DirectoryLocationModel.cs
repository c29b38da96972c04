/*
 * Holds one location in a directory entry, with the same campus, room and phone helpers as the
 * course contact location.
 */
namespace FenraLix.Models
{
    public class DirectoryLocationModel
    {
        public string Phone { get; set; }
        public string RoomId { get; set; }
        public string Campus { get; set; }

        /// <summary>
        /// Always joins both parts, so an empty campus or room leaves a bare ", ".
        /// </summary>
        public string CampusRoomStr
        {
            get
            {
                return $"{this.Campus}, {this.RoomId}";
            }
        }

        public bool PhoneAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.Phone);
            }
        }

        public bool CampusAvail
        {
            get
            {
                return !string.IsNullOrEmpty(this.Campus);
            }
        }
    }
}
