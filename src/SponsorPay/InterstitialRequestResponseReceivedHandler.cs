/*
 * Callback signature for an interstitial request response, passing the offersAvailable flag.
 */
namespace SponsorPay
{
    public delegate void InterstitialRequestResponseReceivedHandler(bool offersAvailable);
}
