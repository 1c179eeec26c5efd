namespace NorneRel.Data
{
    /// <summary>
    /// Removes one key of the player's data on the server: {"op":"unset","key":..}. Its value is
    /// null, which the local key-value store keeps as a missing value.
    /// </summary>
    public class UnsetOperationRequest : IOperationRequest
    {
        private string key;

        public UnsetOperationRequest(string key)
        {
            this.key = key;
        }

        public string GetKey()
        {
            return key;
        }

        public string GetValue()
        {
            return null;
        }

        public JSONObject ToJSONObject()
        {
            JSONObject json = new JSONObject();
            json.AddField("op", "unset");
            json.AddField("key", key);
            return json;
        }
    }
}
