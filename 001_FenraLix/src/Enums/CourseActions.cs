/*
 * Course actions; the lowercase members give lowercase text through ToString.
 */
namespace FenraLix.Enums
{
    public enum CourseActions
    {
        moodle,
        recordings,
        ereadings,
        courseoutline,
        contacts,
        mce
    }
}
