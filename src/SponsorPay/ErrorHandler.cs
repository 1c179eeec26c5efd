/*
 * Callback signature that receives a RequestError value when a request fails.
 */
namespace SponsorPay
{
    public delegate void ErrorHandler(RequestError error);
}
