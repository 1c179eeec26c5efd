/*
 * Holds the game's editor-editable settings in one ScriptableObject loaded from Resources, and
 * resolves server addresses from its endpoint list. The static inst property loads the asset on
 * first access, or builds an in-memory instance with empty request-item lists when none exists,
 * then tops up Endpoints with generated defaults. GetURL picks an address for the current
 * TargetServer and caches it per server until TargetServer changes. GetItemIdByKey maps a request
 * key to an item id from the staging or production list, chosen by TargetFBApp.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

/// <summary>
/// This allows the configuration attributes to be modified on the Editor<br/>
/// Config File Path: /Resources/CYROTOConfig.asset
/// </summary>
public class CYROTOConfig : ScriptableObject
{
    private const string configDataPath = "Assets/Resources/CYROTOConfig.asset";
    private static CYROTOConfig _inst;

    private CYROTOConfigData.Environment prevEnvironment = CYROTOConfigData.Environment.Any;
    /// <summary>
    /// Server-to-address cache for prevEnvironment; Unity does not serialize a private Dictionary,
    /// so it starts null after every load.
    /// </summary>
    private Dictionary<CYROTOConfigData.Server, string> cachedEndpoints;

    [Tooltip("Enable Google AdWords Mobile Apps Conversion Tracking and Remarketing")]
    public bool EnableConversionTracking;


    public List<RequestItemConfig> StagingRequestItemConfigList;
    public List<RequestItemConfig> RequestItemConfigList;

    [Tooltip("File save operation will be procesed on a separate thread than Unity's")]
    public bool ThreadedSaveUserFileOperation;
    [Tooltip("Analytics will be cached to disk on a separate thread than Unity's")]
    public bool ThreadedAnalyticCacheOperation;
    [Tooltip("Encryption and decryption of data will use all possibly 'reusable' attributes to complete each operation")]
    public bool OptimizedCryptographicServices;

    /// <summary>
    /// Decides which environment's endpoints GetURL prefers; changing it clears the cached
    /// addresses on the next GetURL call.
    /// </summary>
    public CYROTOConfigData.Environment TargetServer;

    public List<CYROTOConfigData.Endpoint> Endpoints;

    [Tooltip("Page the connectivity check opens; the game goes online only when it opens")]
    public string InternetCheckURL = "http://www.google.com";

    [Tooltip("Load asset files from server instead of project files")]
    public bool DebugAssetServer;


    [Obsolete]
    [Tooltip("Number of hearts user can use to play game")]
    public int HeartSlot = 5;

    [Tooltip("Default heart slots")]
    public int DefaultHeartSlot = 5;

    [Tooltip("Hearts slot with extra hearts booster")]
    public int ExtraHeartSlot = 8;

    [Tooltip("Id for extra heart booster")]
    public string PlusMaxHeartBoosterName = "plusMaxHeart";

    /// <summary>
    /// Read as seconds per heart when timing the hearts-full notification: with 5 slots, 3 hearts
    /// and 600 s to the next heart, the wait is 600 + (5 - 3 - 1) * 1800 = 2400 s.
    /// </summary>
    [Tooltip("Time (in second) for one more heart get refiled")]
    public int HeartCooldown = 1800;

    [Tooltip("Google AdWords Conversion ID for Mobile Apps Conversion Tracking and Remarketing SDK")]
    public string ConversionID = "YOUR_CONVERSION_ID";

    [Tooltip("Google AdWords Conversion Label for Mobile Apps Conversion Tracking and Remarketing SDK")]
    public string ConversionLabel = "YOUR_CONVERSION_LABEL";

    [Tooltip("Google AdWords Conversion Value for Mobile Apps Conversion Tracking and Remarketing SDK")]
    public string ConversionValue = "0.50";

    [Tooltip("Id provided in Google Console used for Notification")]
    public string GCMSenderId = string.Empty;

    [Tooltip("Time (in hours) to refresh Facebook profile picture")]
    public int FacebookProfilePicUpdateInterval = 24;

    [Tooltip("Facebook Profile picture size (in pixel)")]
    public int FacebookProfileSize = 150;

    [Tooltip("Facebook profile picture address: {0} the social id, {1} the size")]
    public string FacebookPictureURL = "https://graph.facebook.com/{0}/picture?width={1}&height={1}";

    [Tooltip("Number of days friends will be marked as idle (Used for Reengagement)")]
    public double DaysFriendIdle = 3;

    public CYROTOConfigData.Environment TargetFBApp = CYROTOConfigData.Environment.Production;
    [Tooltip("Version number for webplayer platform only")]
    public string WebplayerVersion = "0.00.00";

    public bool ThreadedFBPictureSave;

    /// <summary>
    /// If CYROTO finds a non-empty Config asset!
    /// It will override some attributes on this pre-created instance!
    /// </summary>
    public static CYROTOConfig inst
    {
        get
        {
            if (_inst == null)
            {
                // Resources.Load takes a path relative to a Resources folder with no extension;
                // the 'as' cast yields null when the asset is missing or of another type.
                _inst = Resources.Load("CYROTOConfig") as CYROTOConfig;
                if (_inst  == null)
                {
                    _inst = ScriptableObject.CreateInstance<CYROTOConfig>();
                    GenerateDefaults();
                }
                // Also runs for a loaded asset, so one saved with fewer endpoints than the
                // defaults gains the missing ones; on the fallback path it runs a second time and
                // changes nothing, because the counts already match.
                ResolveAnomalies();

                if (_inst.ThreadedFBPictureSave)
                {
                    // Caps the whole process's thread pool at one worker and one I/O thread, which
                    // affects every ThreadPool user and not just picture saving.
                    ThreadPool.SetMaxThreads(1, 1);
                }
            }

            return _inst;
        }
    }

    /// <summary>
    /// Reading inst here loads the asset the first time the class is used in any way, not only on
    /// the first explicit inst access.
    /// </summary>
    static CYROTOConfig()
    {
        if (inst != null)
        {
            Debug.Log("CYROTO Config loaded");
        }
    }

    public string GetURL(CYROTOConfigData.Server server)
    {
        // The cache starts null and is rebuilt empty whenever TargetServer differs from the
        // environment it was filled for, so one environment's addresses are not served for
        // another.
        if (cachedEndpoints == null || prevEnvironment != TargetServer)
        {
            prevEnvironment = TargetServer;
            cachedEndpoints = new Dictionary<CYROTOConfigData.Server, string>();
        }

        if (!cachedEndpoints.ContainsKey(server))
        {
            // Looks for an entry matching both the server and TargetServer first, then for the
            // first entry for that server in any environment. Example: with TargetServer Staging
            // and entries (Game, Production, a) and (Game, Staging, b), Game resolves to b; with
            // only (Game, Production, a) it resolves to a.
            var endpointEntry = Endpoints.FirstOrDefault(e => (e.server == server && e.environment == TargetServer));

            if (endpointEntry == null)
            {
                endpointEntry = Endpoints.FirstOrDefault(e => (e.server == server));
            }

            if (endpointEntry == null)
            {
                // A server with no entry yields null and is not cached, so each later call
                // searches the list again.
                return null;
            }

            cachedEndpoints.Add(server, endpointEntry.address);
        }

        return cachedEndpoints[server];
    }

    /// <summary>
    /// The true flag makes any use of this property a compile error; the backing field only keeps a
    /// non-empty result.
    /// </summary>
    [Obsolete("Consider using the method GetURL(CYROTOConfigData.Server.Game) instead", true)]
    public string StagingServer
    {
        get
        {
            if (string.IsNullOrEmpty(stagingServer))
            {
                stagingServer = GetServerURL(CYROTOConfigData.Server.Game, CYROTOConfigData.Environment.Staging);
            }
            return this.stagingServer;
        }
    }
    private string stagingServer = string.Empty;

    [Obsolete("Consider using the method GetURL(CYROTOConfigData.Server.Game) instead", true)]
    public string ProductionServer
    {
        get
        {
            if (string.IsNullOrEmpty(productionServer))
            {
                productionServer = GetServerURL(CYROTOConfigData.Server.Game, CYROTOConfigData.Environment.Production);
            }
            return productionServer;
        }
    }
    private string productionServer = string.Empty;

    [Obsolete("Consider using the method GetURL(CYROTOConfigData.Server.Asset) instead", true)]
    public string AssetServer
    {
        get
        {
            if (string.IsNullOrEmpty(assetServer))
            {
                // No environment is passed, so only an entry whose environment is Any can match.
                assetServer = GetServerURL(CYROTOConfigData.Server.Asset);
            }
            return assetServer;
        }
    }
    private string assetServer = string.Empty;

	public string GetItemIdByKey(string key)
	{
        RequestItemConfig item;
        if (TargetFBApp == CYROTOConfigData.Environment.Staging)
        {
            item = CYROTOConfig.inst.StagingRequestItemConfigList.Find(m => m.Key == key);
        }
        else
        {
            item = CYROTOConfig.inst.RequestItemConfigList.Find(m => m.Key == key);
        }

	    // List.Find returns null when no key matches, so an unknown key yields an empty string
	    // rather than null.
	    if (item == null)
	    {
	        return string.Empty;
	    }

	    return item.ItemId;
	}

    [System.Serializable]
    public class RequestItemConfig
    {
        public string Key;
        public string ItemId;
    }

    #region ---Ad Configurations---


    public List<AdsInfoItem> AdsInfo;

    public bool AdsTestMode;

    [System.Serializable]
    public class AdsInfoItem
    {
        public PlatformType platform;

        public string id;

        public string zoneID;
    }

    public enum PlatformType
    {
        IOS,
        ANDROID
    }

    #endregion

    private static void GenerateDefaults()
    {
        _inst.RequestItemConfigList = new List<RequestItemConfig>();
        _inst.StagingRequestItemConfigList = new List<RequestItemConfig>();

        ResolveAnomalies();
    }

    private static void ResolveAnomalies()
    {
        var defaultEndpoints = CYROTOConfigData.GenerateDefaultEndpoints();

        if (_inst.Endpoints == null || _inst.Endpoints.Count <= 0)
        {
            _inst.Endpoints = defaultEndpoints;
        }
        else if (_inst.Endpoints.Count < defaultEndpoints.Count)
        {
            // Defaults are merged only when there are fewer entries than defaults. Existing
            // entries are kept, and each default that Except does not find among them by Endpoint
            // equality is appended. Example: 3 saved entries against 5 defaults, 2 of them equal
            // to saved ones, appends the other 3. A list already as long as the defaults gets
            // nothing, even if it lacks some of them.
            var diff = defaultEndpoints.Except(_inst.Endpoints);
            _inst.Endpoints.AddRange(diff);
        }

        defaultEndpoints = null;
    }

    private string GetServerURL(CYROTOConfigData.Server server, CYROTOConfigData.Environment environment = CYROTOConfigData.Environment.Any)
    {
        var endpoint = Endpoints.FirstOrDefault(e => ((e.server == server) && (e.environment == environment)));
        return endpoint.address;
    }
}
