/*
 * Callback signature receiving the message of a native-side exception as a string.
 */
namespace SponsorPay
{
    public delegate void NativeExceptionHandler(string message);
}
