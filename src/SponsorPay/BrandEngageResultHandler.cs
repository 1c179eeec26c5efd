/*
 * Callback signature delivering a Brand Engage result as a message string.
 */
namespace SponsorPay
{
    public delegate void BrandEngageResultHandler(string message);
}
