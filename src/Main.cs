using JsonFx.Json;
using NorneRel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Sent to CYROTO.Init as the app version.
    /// </summary>
    public const string APP_VERSION_STRING = "1.17.09";

    public const string APPS_FLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

    /// <summary>
    /// Keys must match APPS_FLYER_PRODUCT_LIST; both are handed together to the AppsFlyer tracker.
    /// </summary>
    public Dictionary<string, float> APPS_FLYER_PRICE_LIST = new Dictionary<string, float>()
    {
        {"farm.currency.15", 1.99f},
        {"farm.currency.50", 4.99f},
        {"farm.currency.210", 19.99f},
        {"farm.currency.560", 49.99f},
        {"farm.currency.1200", 99.99f},
        {"farm.pack.210", 9.99f}
    };
    public Dictionary<string, string> APPS_FLYER_PRODUCT_LIST = new Dictionary<string, string>()
    {
        {"farm.currency.15", "Gold_15"},
        {"farm.currency.50", "Gold_50"},
        {"farm.currency.210", "Gold_210"},
        {"farm.currency.560", "Gold_560"},
        {"farm.currency.1200", "Gold_1200"},
        {"farm.pack.210", "Starter_210"}
    };

    public GoogleAnalyticsV3 GoogleAnalytics;
    public bool EnableDebugAnalytics;

    public bool ClearPlayerPrefs;

    private bool isInited;

	/// <summary>
	/// The handler is attached only for the duration of the check, so only notifications reported
	/// synchronously by checkForNotifications reach analytics.
	/// </summary>
	private void checkIfLaunchedFromLocalNotification()
    {
        EtceteraAndroidManager.notificationReceivedEvent += handleNotificationReceivedEvent;
        EtceteraAndroid.checkForNotifications();
        EtceteraAndroidManager.notificationReceivedEvent -= handleNotificationReceivedEvent;
    }

    private void handleNotificationReceivedEvent(string extraData)
    {
        FarmCubeAnalytics.getInstance().OpenViaLocalNotification(extraData);
    }

    void Start()
    {
        // Debug switch: wipes all saved prefs before anything else reads them.
        if (ClearPlayerPrefs)
        {
            PlayerPrefs.DeleteAll();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;

		GoldStore.StoreAssets = new FCStoreAssets();

		// The coroutine waits on isInited, which only the CYROTO.Init callback sets, so this
		// ordering is safe even though it starts first.
		this.StartCoroutine(this.initialize());
		
		CYROTO.Init("FarmCubes", "YOUR_CYROTO_APP_SECRET", APP_VERSION_STRING, (success) =>
		{
			FarmCubes.getInstance().InitWithAccountId();

            // Setup AppsFlyer tracker
            AdsEventCenter.GetInstance().AddTracker(new AppsFlyerAdsEventTracker(
                APPS_FLYER_DEV_KEY,
                APPS_FLYER_PRODUCT_LIST,
                APPS_FLYER_PRICE_LIST));

            AdsEventCenter.GetInstance().ActivateApp();

			isInited = true;
		});

		// Debug analytics replaces the real bridges; in a debug build without it, no analytics
		// bridge is added here.
		if (EnableDebugAnalytics)
		{
			AnalyticsBridge_Debug_Editor serviceBridge = new AnalyticsBridge_Debug_Editor();
			AnalyticsCenter.getInstance().addServiceBridge(serviceBridge);
		}
		else if (!Debug.isDebugBuild)
		{
			// Store the install date only if it does not exist already.
			// It sets the install date upon installing the game.
			PersistentStorage.SetStringIfNotExist("InstallDate", DateTime.UtcNow.ToString("yyyy/MM/dd"));
			AnalyticsBridge_Google newGoogleAnalytics = new AnalyticsBridge_Google(this.GoogleAnalytics);
			AnalyticsCenter.getInstance().addServiceBridge(newGoogleAnalytics);

			//initializeFlurryAnalytics
			var apyKeyConfig = new Dictionary<string, string>
			{
				{"APIKey", "YOUR_FLURRY_API_KEY"}
			};
			AnalyticsBridge_Flurry_Android flurryAnalytics = new AnalyticsBridge_Flurry_Android();
			flurryAnalytics.setData(apyKeyConfig);
			AnalyticsCenter.getInstance().addServiceBridge(flurryAnalytics);
		}

        // Set to purge notifications
        checkIfLaunchedFromLocalNotification();
        // Pending local notifications are cleared on launch after the launching one has been
        // reported.
        FarmCubesLocalNotificationManager.Instance.CancelAllNotification();

        FarmCubeAnalytics.getInstance().OpenAppFresh();
        FarmCubeAnalytics.getInstance().OpenApp();
        FarmCubeAnalytics.getInstance().StartFC();
	}

	/// <summary>
	/// Startup sequence: wait for the SDK, load level data, set up progress handlers, settle soft
	/// currency, then pick the first scene.
	/// </summary>
	private IEnumerator initialize()
	{
		while (!isInited) yield return null;
        Debug.Log("CYROTO Inited");
		
		// Level data must be loaded before UserProgressHandler reads adventureData and
		// levelDataPack.
		LevelDataManager.Init(LoadLevelData);

		// If the user is logged in we can start trying to fetch game data
		if(CYROTO.IsLoggedIn)
		{
			FriendProgressHandler.GetInstance().Initialize();
		}

		UserProgressHandler.GetInstance().Initialize(LevelDataManager.adventureData, LevelDataManager.levelDataPack);
		UserItemHandler.GetInstance().Initialize();

        // Add a handler to the event triggered to awards soft currency
        LoginHelper.OnLoginSucessEvent += () =>
        {
            SoftCurrencyRewardCalculator.CalculateMissingSoftCurrency(false);
        };

        // Wait until data is ready
		var dataCenter = NorneRel.Services.GetService<NorneRel.Data.IDataCenter>();
		while(!dataCenter.HasInitialized) yield return null;
        Debug.Log("DataCenter Inited");

		// Force inspection of any pending soft currency transactions.
        // Not forcing an inspection could cause an already rewarded actions to be rewared again in the future.
        //AD-406: TASK: Test time cheating on android should not give any generators or energy
        //We moved this to after dataCenter.HasInitialized 
        SoftCurrencyRewardCalculator.CalculateMissingSoftCurrency(true);
		
		// Players whose last unlocked node is 1 or 2 go straight into that level; everyone else
		// starts on the map.
		switch (UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false))
		{
			case 1:
				LevelDataManager.SelectLevelById(1);
				M3SceneManager.GetInstance().LoadScene("GameScene");
				break;
			case 2:
				LevelDataManager.SelectLevelById(2);
				M3SceneManager.GetInstance().LoadScene("GameScene");
				break;
			default:
				M3SceneManager.GetInstance().LoadScene("AdvScene");
				break;
		}

        // Set AdsEventCenter trackers. Since we are initialized in either Start, EditorTestGameScene.Start (which are both class Start methods)
        // Or FarmCubes.Init, we can set the adscenter to active in here.
        AdsEventCenter.GetInstance().AddTracker(new FacebookAdsEventTracker());
        AdsEventCenter.GetInstance().AddTracker(new GoogleAdsEventTracker(this.GoogleAnalytics));
        AdsEventCenter.GetInstance().ActivateApp();
	}

	private List<LevelData> LoadLevelData()
	{
		String input = FileManager.LoadAppFile ("LevelData/LevelDataPack.json");
		
		// Each FCLevelData is upcast to LevelData one by one.
		return JsonReader.Deserialize<FCLevelData[]>(input).ToList().ConvertAll<LevelData>((FCLevelData m) => m);
	}

	/// <summary>
	/// Going to background schedules notifications and ends the session; returning starts a session
	/// and, once initialized, reports the launch and clears notifications.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
        if (pause)
        {
            // Start notifications
            FarmCubesLocalNotificationManager.Instance.StartNotification();
            AnalyticsCenter.getInstance().endSession();
        }
        else
        {
            AnalyticsCenter.getInstance().startSession();
            if (isInited)
            {
                // Purge notifications. No need to remove on application continue
                checkIfLaunchedFromLocalNotification();
                FarmCubesLocalNotificationManager.Instance.CancelAllNotification();

                FarmCubeAnalytics.getInstance().OpenApp();
            }
        }

        // Open App event
        if (pause == false && !isInited)
        {
            // Before initialization; once initialized, the resume above reports it.
            FarmCubeAnalytics.getInstance().OpenApp();
        }

        // Status is saved on both pause and resume.
        BundlePackageManager.SaveStatusDataWhenQuit();
	}
    void OnApplicationQuit()
	{
        AnalyticsCenter.getInstance().endSession();
        BundlePackageManager.SaveStatusDataWhenQuit();
	}
}
