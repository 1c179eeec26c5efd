// Stand-in for the SponsorPay (Fyber) Unity plug-in's entry points: SponsorPayPluginMonoBehaviour
// with its plug-in instance, and SponsorPayPlugin's rewarded-video (Brand Engage) calls. No ad
// network is reachable headless, so there are no offers and a video started without one is
// aborted. Only a test may set SponsorPayPlugin.TestOffersAvailable: each offer it provides is
// reported as available and is watched to its end by the next StartBrandEngage.
using UnityEngine;

namespace SponsorPay
{
    public class SponsorPayPluginMonoBehaviour : MonoBehaviour
    {
        public static SponsorPayPlugin PluginInstance = new SponsorPayPlugin();
    }

    public class SponsorPayPlugin
    {
        /// <summary>For tests only: the number of video offers the ad network has. Nothing in the
        /// program sets it.</summary>
        public static int TestOffersAvailable;

        bool loggingEnabled;
        string appId;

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
            Log("started for app " + appId);
            return appId + "/" + userId;
        }

        public void RequestBrandEngageOffers(string currencyName, bool queryVCS)
        {
            if (appId == null)
            {
                if (OnBrandEngageRequestErrorReceived != null) OnBrandEngageRequestErrorReceived("SponsorPay has not been started");
                return;
            }
            Log("offers available: " + (TestOffersAvailable > 0));
            if (OnBrandEngageRequestResponseReceived != null) OnBrandEngageRequestResponseReceived(TestOffersAvailable > 0);
        }

        public void StartBrandEngage()
        {
            string result = "CLOSE_ABORTED";
            if (TestOffersAvailable > 0)
            {
                TestOffersAvailable--;
                result = "CLOSE_FINISHED";
            }
            Log("video result: " + result);
            if (OnBrandEngageResultReceived != null) OnBrandEngageResultReceived(result);
        }

        void Log(string message)
        {
            if (loggingEnabled) Debug.Log("[SponsorPay] " + message);
        }
    }
}
