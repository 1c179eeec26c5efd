// Stand-in for the Unity "JSONObject" library (Defective Studios): a JSON object built field by
// field and printed as text, over Newtonsoft.Json's JObject.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JObject fields = new JObject();

    /// <summary>Adds a string field, or replaces a field of that name.</summary>
    public void AddField(string name, string val)
    {
        fields[name] = val;
    }

    public string print(bool pretty = false)
    {
        return fields.ToString(pretty ? Formatting.Indented : Formatting.None);
    }
}
