/*
 * Education levels, from other and none through doctorate, numbered zero to eight.
 */
namespace SponsorPay
{
    public enum SPUserEducation
    {
        other,
        none,
        high_school,
        in_college,
        some_college,
        associates,
        bachelors,
        masters,
        doctorate
    }
}
