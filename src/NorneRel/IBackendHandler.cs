using System.Collections;
using UnityEngine;

namespace NorneRel
{
    /// <summary>
    /// This class is used to customize the creation of IWW2 data.
    /// 
    /// To customize, override the class and include your own create WWWData implementation.
    /// Example:
    /// 
    /// public class LeBackendHandler : BackendHandler 
    /// {
    ///     public override IWWW2 createWWW2(string url, byte[] payload, IWWW2_HttpMethod httpMethod, Hashtable customHeaders = null)
    ///     {
    ///         // add your own subtyped created WWWData implementation here.
    ///         return new YourWWWData("url", payload, headers, httpMethod, contentType);
    ///     }
    /// }
    /// 
    /// and then remember to set the IBackendHandler in CYROTO into your LeBackendHandler implementation
    /// CYROTO.Config.BackendHandler = new LeBackendHandler();
    /// 
    /// </summary>
    public delegate void RequestNotification(string url, IWWW2_HttpMethod method);

    /// <summary>
    /// Contract for sending backend requests, used by the account managers.
    /// </summary>
    public interface IBackendHandler
    {
        event RequestNotification RequestStarted;
        event RequestNotification RequestStopped;

        bool SimulateFailure { get; set; }

        /// <summary>
        /// timeout is in seconds.
        /// </summary>
        void Init(MonoBehaviour engine, string gameId, string gameToken, string gameVersion, string userId = null, string userItemId = null, string accessToken = null, float timeout=20.0f);

        void MakeBackendRequest(string url, BackendCallback callback);
        void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO);
        void MakeBackendRequest(string url, BackendCallback callback, IJsonSerializable body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO, Hashtable customHeaders = null);
        
        string GetUserID();
        string GetUserItemID();

        bool HasInternetConnectivity();
        /// <summary>
        /// Public so that a subclass can supply its own request object.
        /// </summary>
        IWWW2 createWWW2(string url, byte[] payload, IWWW2_HttpMethod httpMethod, Hashtable customHeaders = null);
    }
}
