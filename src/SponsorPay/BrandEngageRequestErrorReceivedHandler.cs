/*
 * Callback signature receiving an error message string for a Brand Engage request.
 */
namespace SponsorPay
{
    public delegate void BrandEngageRequestErrorReceivedHandler(string message);
}
