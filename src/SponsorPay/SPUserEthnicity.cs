/*
 * Nine ethnicity values, asian through white, with other last at eight.
 */
namespace SponsorPay
{
    public enum SPUserEthnicity
    {
        asian,
        black,
        hispanic,
        indian,
        middle_eastern,
        native_american,
        pacific_islander,
        white,
        other
    }
}
