// Stand-in for the SponsorPay (Fyber) Unity plug-in's response types, named by the plug-in's
// delegate files in src/SponsorPay. No member of them is used.
namespace SponsorPay
{
    public class RequestError { }

    public class SuccessfulCurrencyResponse { }
}
