/*
 * Carries one key and its new value as an operation request. The getters return them unchanged,
 * and ToJSONObject builds the server message from them with op always set to "set".
 */
namespace NorneRel.Data
{
    /// <summary>
    /// Sets one key of the player's data on the server: {"op":"set","key":..,"value":..}.
    /// </summary>
    public class SetOperationRequest : IOperationRequest
    {
        private string key;
        private string value;

        public SetOperationRequest(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public string GetKey()
        {
            return key;
        }

        public string GetValue()
        {
            return value;
        }

        public JSONObject ToJSONObject()
        {
            JSONObject json = new JSONObject();
            json.AddField("op", "set");
            json.AddField("key", key);
            json.AddField("value", value);
            return json;
        }
    }
}
