/*
 * Callback signature passing a coin delta as a double, plus its transaction id.
 */
namespace SponsorPay
{
    public delegate void DeltaOfCoinsResponseReceivedHandler(double deltaOfCoins, string transactionId);
}
