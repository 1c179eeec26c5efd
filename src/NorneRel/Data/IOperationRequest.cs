namespace NorneRel.Data
{
    /// <summary>
    /// Defines a minimal interface for an OperationRequest object used in OperationNotification class. Due to the fact that
    /// it requires GetKey, GetValue & ToJSONObject implementations, you simply get a reference under constraints of(IOperationRequest).
    /// </summary>
    public interface IOperationRequest
    {
        /// <summary>
        /// Returns the operation name (e.g. add, replace, remove) of this request.
        /// </summary>
        /// <returns>The operation's name.</returns>
        string GetKey();

        /// <summary>
        /// Returns the operation's rest of arguments.
        /// </summary>
        /// <returns>The operation's argument/s.</returns>
        string GetValue();

        /// <summary>
        /// Returns this request in a json format. This includes the operation name plus the operation arguments.
        /// </summary>
        /// <returns>The request in a json format.</returns>
        JSONObject ToJSONObject();
    }
}
