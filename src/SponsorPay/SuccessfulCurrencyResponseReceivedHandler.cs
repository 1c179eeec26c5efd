/*
 * Callback signature that receives a SuccessfulCurrencyResponse object for a currency request.
 */
namespace SponsorPay
{
    public delegate void SuccessfulCurrencyResponseReceivedHandler(SuccessfulCurrencyResponse response);
}
