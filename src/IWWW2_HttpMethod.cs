/// <summary>
/// HTTP method of a backend request. AUTO sends GET without a body and POST with one.
/// </summary>
public enum IWWW2_HttpMethod
{
    AUTO,
    GET,
    POST
}
