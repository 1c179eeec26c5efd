/// <summary>
/// A request body that writes itself as JSON.
/// </summary>
public interface IJsonSerializable
{
    string ToJson();
}
