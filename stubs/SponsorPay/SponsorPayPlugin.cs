// Stand-in for the SponsorPay (Fyber) Unity plug-in's entry points: SponsorPayPluginMonoBehaviour
// with its plug-in instance, and SponsorPayPlugin's rewarded-video (Brand Engage) calls. No ad
// network is reachable headless, so the stand-in is its own: once started, it has a video for
// every request, and a video shown plays for VideoSeconds of game time and then closes finished.
// While one plays, a request is answered with an error and another start with "ERROR".
using UnityEngine;

namespace SponsorPay
{
    public class SponsorPayPluginMonoBehaviour : MonoBehaviour
    {
        public static SponsorPayPlugin PluginInstance = new SponsorPayPlugin();
    }

    public class SponsorPayPlugin
    {
        /// <summary>How long a video plays, in game seconds.</summary>
        public const float VideoSeconds = 3f;

        bool loggingEnabled;
        string appId;
        bool showing;

        public event BrandEngageRequestResponseReceivedHandler OnBrandEngageRequestResponseReceived;
        public event BrandEngageRequestErrorReceivedHandler OnBrandEngageRequestErrorReceived;
        public event BrandEngageResultHandler OnBrandEngageResultReceived;

        public void EnableLogging(bool shouldEnableLogging)
        {
            loggingEnabled = shouldEnableLogging;
        }

        /// <summary>Starts the session and returns its credentials token.</summary>
        public string Start(string appId, string userId, string securityToken)
        {
            this.appId = appId;
            showing = false;
            Log("started for app " + appId);
            return appId + "/" + userId;
        }

        public void RequestBrandEngageOffers(string currencyName, bool queryVCS)
        {
            string error = appId == null ? "SponsorPay has not been started" : showing ? "a video is showing" : null;
            if (error != null)
            {
                if (OnBrandEngageRequestErrorReceived != null) OnBrandEngageRequestErrorReceived(error);
                return;
            }
            Log("offers available: True");
            if (OnBrandEngageRequestResponseReceived != null) OnBrandEngageRequestResponseReceived(true);
        }

        public void StartBrandEngage()
        {
            if (appId == null || showing)
            {
                Result("ERROR");
                return;
            }
            showing = true;
            Log("video started");
            HeadlessPlayer.After(VideoSeconds, () =>
            {
                showing = false;
                Result("CLOSE_FINISHED");
            });
        }

        void Result(string result)
        {
            Log("video result: " + result);
            if (OnBrandEngageResultReceived != null) OnBrandEngageResultReceived(result);
        }

        void Log(string message)
        {
            if (loggingEnabled) Debug.Log("[SponsorPay] " + message);
        }
    }
}
