/*
 * Four orientation values, numbered zero to three, with unknown last at three.
 */
namespace SponsorPay
{
    public enum SPUserSexualOrientation
    {
        straight,
        bisexual,
        gay,
        unknown
    }
}
