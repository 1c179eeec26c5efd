/*
 * Callback signature receiving an interstitial's close reason as a string.
 */
namespace SponsorPay
{
    public delegate void InterstitialStatusCloseHandler(string closeReason);
}
