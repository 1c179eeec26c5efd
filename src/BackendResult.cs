using System.Net;

/// <summary>
/// Outcome of one backend request. Success means no error, a non-empty body and status 200 or
/// 201; Body then holds the response text, otherwise the error text (empty after a time-out,
/// which reports RequestTimeout).
/// </summary>
public class BackendResult
{
    public bool Success;
    public string Body;
    public HttpStatusCode StatusCode;
}
