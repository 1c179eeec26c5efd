// Stand-in for Facebook.MiniJSON, the JSON parser shipped with the Facebook SDK for Unity: it reads
// JSON into Dictionary<string, object> for objects, List<object> for arrays, long or double for
// numbers, bool, string and null, and answers null for text that is not JSON. Parsing is done by
// System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return ToObject(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject()) dict[property.Name] = ToObject(property.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long integer;
                    if (element.TryGetInt64(out integer)) return integer;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
