/*
 * Log levels run from Verbose at zero through Fatal at five, with Off last at six.
 */
namespace SponsorPay
{
    public enum SPLogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off
    }
}
