/*
 * Registers the device for Google Cloud Messaging push and reports its registration token to the
 * backend. Init either reuses the token stored under the current game version or requests a new
 * one and sends it when registration succeeds. A successful backend response records a per-user,
 * per-token sent flag, the game version and the token in PersistentStorage. A failed send records
 * nothing, so the next Init tries again.
 */
using UnityEngine;
using JsonFx.Json;
using NorneRel;

/// <summary>
/// This will register and relay the RegistrationID for remote push notification services.
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
    /// <summary>
    /// PersistentStorage keys under which the token and the game version it was registered under
    /// are stored after a successful send.
    /// </summary>
    private const string registeredGameVersionKey = "RegisteredGameVersion";
    private const string registeredDeviceToken = "RegisteredDeviceToken";
    private const string doesAskForNotification = "DoesAskForNotification";


    private IBackendHandler backendHandler = null;
    private bool isDeviceTokenFound = false;


    public void Init(IBackendHandler backendHandler)
    {
        // With no handler nothing is stored or sent, and no registration starts.
        if (backendHandler == null) { return; }

        this.backendHandler = backendHandler;

        if (string.IsNullOrEmpty(CYROTOConfig.inst.GCMSenderId))
        {
            return;
        }

        // Empty after a game version change, so an updated app registers again and sends a fresh
        // token.
        string registeredId = getRegisteredId();
        if (!string.IsNullOrEmpty(registeredId))
        {
            string key = getIsSentKey(backendHandler.GetUserID(), registeredId);
            int isSent = PersistentStorage.GetInt(key);
            // A token already sent for this user is not sent again; one stored but not yet sent for
            // this user (e.g. after a user switch) is sent now.
            if (isSent > 0)
            {
                return;
            }
            this.sendDeviceTokenToBackend(registeredId);
        }
        else
        {
            // The token is sent only after GCM reports success; the handler captures this instance
            // to make the backend call.
            GoogleCloudMessagingManager.registrationSucceededEvent += (regId) =>
            {
                DebugEx.Print(Channel.NotificationManager, "GCM Reg success : " + regId);
                this.sendDeviceTokenToBackend(regId);
            };

            GoogleCloudMessaging.register(CYROTOConfig.inst.GCMSenderId);
        }
    }
    
    void OnApplicationPause(bool pause)
    {

    }
    
    void Update()
    {

    }

    private string getRegisteredId()
    {
        string savedVersion = PersistentStorage.GetString(registeredGameVersionKey);
        if (savedVersion != CYROTO.GameVersion)
        {
            return string.Empty;
        }
        return PersistentStorage.GetString(registeredDeviceToken);
    }

    private void sendDeviceTokenToBackend(string deviceToken)
    {
        if (this.backendHandler == null)
        {
            return;
        }
        
        requestBody body = new requestBody() { deviceId = deviceToken, type = "android" };

        // The user ID fills the {0} placeholder of the device-token route.
        string path = BackendURL.AddDeviceToken.Replace("{0}", this.backendHandler.GetUserID());
        
        DebugEx.Print(Channel.NotificationManager, "Sending DeviceToken " + deviceToken + " url:" + path);

        this.backendHandler.MakeBackendRequest(path, new BackendCallback((BackendResult result) =>
        {
            // The flag, version and token are written only on success. On failure the token stays
            // unstored, so the next Init registers again rather than resending.
            if (result.Success)
            {
                string key = getIsSentKey(this.backendHandler.GetUserID(), deviceToken);
                PersistentStorage.SetInt(key, 1);
                PersistentStorage.SetString(registeredGameVersionKey, CYROTO.GameVersion);
                PersistentStorage.SetString(registeredDeviceToken, deviceToken);
                DebugEx.Print(Channel.NotificationManager, "Success to send devicetoken ");
            }
            else
            {
                DebugEx.Print(Channel.NotificationManager, "Fail to send devicetoken ");
            }
        }), body, IWWW2_HttpMethod.POST, null);
    }

    /// <summary>
    /// For example, user u1 and token abc give "IsSent:u1:abc", so a different user or a new token
    /// is sent again.
    /// </summary>
    private string getIsSentKey(string userId, string registeredId)
    {
        return "IsSent:" + userId + ":" + registeredId;
    }

    /// <summary>
    /// Need to retype this because JsonFx does not reflection on private and protected classes.
    /// </summary>
    internal class requestBody : IJsonSerializable
    {
        public string type;
        public string deviceId;
        /// <summary>
        /// Writes both public fields, type and deviceId, as the JSON request body.
        /// </summary>
        public string ToJson()
        {
            return JsonFx.Json.JsonWriter.Serialize(this);
        }
    }
}
