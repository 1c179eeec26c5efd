/*
 * Puts the ad plugin's rewarded video offers behind IVideoAdsManager. Start subscribes to the
 * plugin's response, error and result events, starts the plugin with the stored id and token, and
 * schedules the first offer request. Responses and errors update a cached availability flag and
 * call the callback given to CheckVideoReward. A video result reports to the callback given to
 * PlayRewardVideo and triggers a new offer request. Awake publishes the component through the
 * static Instance.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using UnityEngine;
using SponsorPay;

public class FyberAdsManager : MonoBehaviour, IVideoAdsManager
{
    /// <summary>
    /// Each Awake overwrites Instance, so the last manager to wake is the one reached.
    /// </summary>
    public static FyberAdsManager Instance;
    private SponsorPayPlugin sponsorPayPlugin;
    private bool isRewardAvailable;
    /// <summary>
    /// Each delegate is replaced by the next call that sets it and is not cleared after use.
    /// </summary>
    private RewardVideoCompleteDelegate completeDel;
    private CheckVideoCompleteDelegate checkVideoRewardDel;

    private string gameAdsId = "YOUR_FYBER_APP_ID";
    private string securityToken = "YOUR_FYBER_SECURITY_TOKEN";

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        sponsorPayPlugin = SponsorPayPluginMonoBehaviour.PluginInstance;

        sponsorPayPlugin.EnableLogging( Debug.isDebugBuild );

        sponsorPayPlugin.OnBrandEngageRequestResponseReceived +=
            OnSPBrandEngageResponseReceived;

        sponsorPayPlugin.OnBrandEngageRequestErrorReceived +=
            OnSPBrandEngageErrorReceived;

        sponsorPayPlugin.OnBrandEngageResultReceived +=
            OnMBEResultReceived;

        sponsorPayPlugin.Start( gameAdsId, null, securityToken );

        // first check ad status after 5 seconds
        StartCoroutine( waitToCheckAds() );
    }

    private System.Collections.IEnumerator waitToCheckAds()
    {
        yield return new WaitForSeconds( 5.0f );
        sponsorPayPlugin.RequestBrandEngageOffers( null, false );
    }

    public void OnSPBrandEngageResponseReceived( bool offersAvailable )
    {
        Debug.Log( "OnSPBrandEngageResponseReceived " + offersAvailable );

        isRewardAvailable = offersAvailable;
        // The check callback stays registered, so every later response, including those from
        // requests made after a video ends, calls it again.
        if( checkVideoRewardDel != null )
        {
            checkVideoRewardDel( offersAvailable );
        }
    }

    public void OnSPBrandEngageErrorReceived( string message )
    {
        Debug.LogError( "OnSPBrandEngageErrorReceived: " + message );

        // A failed request has no offer: the cached availability and a pending check say so.
        isRewardAvailable = false;
        if( checkVideoRewardDel != null )
        {
            checkVideoRewardDel( false );
        }
    }

    public void OnMBEResultReceived( string message )
    {
        Debug.Log( "OnMBEResultReceived " + message );
        if( completeDel != null )
        {
            // The completion callback gets true only when the result message is exactly
            // CLOSE_FINISHED; any other result gives false.
            completeDel( message == "CLOSE_FINISHED" );
        }
        // Requests offers again so IsRewardVideoAvailable is refreshed before the next video.
        sponsorPayPlugin.RequestBrandEngageOffers( null, false );
    }

    public void CheckVideoReward( CheckVideoCompleteDelegate callback )
    {
        // Replaces any earlier check callback; the answer arrives later through the response or
        // error handler.
        checkVideoRewardDel = callback;
        sponsorPayPlugin.RequestBrandEngageOffers( null, false );
    }

    public bool IsRewardVideoAvailable
    {
        get
        {
            // The last value reported by the plugin; false until the first response.
            return isRewardAvailable;
        }
    }

    public void PlayRewardVideo( string zone = null, RewardVideoCompleteDelegate completeDelegate = null )
    {
        // Stored before the video starts so OnMBEResultReceived can report to it; with null the
        // result is only logged.
        completeDel = completeDelegate;
        sponsorPayPlugin.StartBrandEngage();
    }
}
