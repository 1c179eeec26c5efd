/*
 * Callback signature receiving an error message string for an interstitial request.
 */
namespace SponsorPay
{
    public delegate void InterstitialRequestErrorReceivedHandler(string message);
}
