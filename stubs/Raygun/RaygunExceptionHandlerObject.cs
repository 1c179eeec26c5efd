// Stand-in for the Raygun4Unity crash-report handler object. Nothing is sent; Init records the
// application key it was given.
public class RaygunExceptionHandlerObject
{
    /// <summary>The key of the last Init; null until one ran.</summary>
    public static string InitializedApiKey;

    public void Init(string apiKey)
    {
        InitializedApiKey = apiKey;
    }
}
