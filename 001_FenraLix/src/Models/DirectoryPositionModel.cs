/*
 * Holds one directory position title with its OrgUnit2 value.
 */
namespace FenraLix.Models
{
    public class DirectoryPositionModel
    {
        public string PositionTitle { get; set; }
        public string OrgUnit2 { get; set; }
    }
}
