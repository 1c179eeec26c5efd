/*
 * Callback signature for a Brand Engage request response, passing the offersAvailable flag.
 */
namespace SponsorPay
{
    public delegate void BrandEngageRequestResponseReceivedHandler(bool offersAvailable);
}
