/*
 * Holds one contact location for a course contact, with flags showing whether phone and campus are
 * filled.
 */
namespace FenraLix.Models
{
    public class CourseContactLocationModel
    {
        public string Phone { get; set; }
        public string RoomId { get; set; }
        public string Campus { get; set; }

        /// <summary>
        /// Both parts are always joined, so an empty campus or room leaves a bare ", ".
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
