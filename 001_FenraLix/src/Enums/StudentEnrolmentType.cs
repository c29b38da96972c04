/*
 * Single-letter enrolment type codes with default values 0 through 3.
 */
namespace FenraLix.Enums
{
    public enum StudentEnrolmentType
    {
        U,
        L,
        D,
        I
    }
}
