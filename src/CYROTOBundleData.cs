public class CYROTOBundleData
{
    /// <summary>
    /// M.am.CAHD.Year.Month.Day(hh)
    /// </summary>
    public static string CoreVersion = "1.04.02a";
}
