/*
 * The signed-in user's username, type, id, cohort flag, display name and emulation permission.
 */
namespace FenraLix.Model.DTO
{
    public class UserTypeDto
    {
        public string Username { get; set; }
        public string UserType { get; set; }
        public string UserId { get; set; }
        public string StudentCohortFlag { get; set; }
        /// <summary>
        /// DisplayName can be set only from inside this assembly.
        /// </summary>
        public string DisplayName { get; internal set; }
        public bool CanEmulate { get; set; }
    }
}
