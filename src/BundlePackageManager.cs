/*
 * Tracks timed bundle offers: bundle definitions come from an app file, per-type status records
 * come from a user file, and Init merges them into one dictionary keyed by bundle type.
 * StartBundle stamps UTC tick start and end times, while time checks and purchases set the finish
 * and last-visit flags. SaveStatusDataWhenQuit writes the started records back. Init must run
 * first: apart from the null check in SaveStatusDataWhenQuit, the methods read the lists and
 * dictionary it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BundlePackageManager {
    /// <summary>
    /// Bundle definitions from BundleEvents.xml; lookups by level or type return the first match.
    /// </summary>
    static List<BundleEventData> bundleEventList;
    /// <summary>
    /// Records loaded from and written to BundleStatus.xml; rebuilt from the dictionary before each
    /// save.
    /// </summary>
    static List<BundleStatusData> bundleStatusData;
    /// <summary>
    /// One live status record per defined bundle type; every read and flag change goes through
    /// here.
    /// </summary>
    static Dictionary<BundleEventData.BundleType, BundleStatusData> bundleInfomation;

    public static event Action<BundleEventData.BundleType> BundleEventStarted;
    public static event Action<BundleEventData.BundleType> BundlePurchased;
    
    #region methods

    public static void Init () {
        String content = FileManager.LoadAppFile ("BundleEvents.xml");
        bundleEventList = XML.DeserializeObject<List<BundleEventData>> (content);

        String userBundleStatusData = FileManager.LoadUserFile ("BundleStatus.xml");
        bundleStatusData = new List<BundleStatusData> ();
        bundleInfomation = new Dictionary<BundleEventData.BundleType, BundleStatusData > ();

        // An empty user file leaves the list empty, so every type keeps a fresh record with
        // StartTime and EndTime at -1.
        if (userBundleStatusData!=string.Empty)
        {
            bundleStatusData = XML.DeserializeObject<List<BundleStatusData>> (userBundleStatusData);
        }
        
        // Must follow both loads, since it merges the saved list into records built from the event
        // list.
        setupStartTimeFromFile ();
    }

    public static bool HasBundlePopupAtThisLevel (int levelNumber) {
        BundleEventData targetBundle = GetExistBundleFromCurrentLevel (levelNumber);
        
        // Only the first bundle starting at this level counts; setupStartTimeFromFile gives every
        // defined type a record, so the lookup finds it.
        return targetBundle != null && !GetExistBundleStatusDataFromType(targetBundle.BundlePackageType).IsLastVisitDone;
    }

    public static BundleEventData GetExistBundleFromCurrentLevel (int levelId) {
        return bundleEventList.FirstOrDefault ((b) => b.StartLevel==levelId) ;
    }

    public static List<BundleEventData> GetAllExistBundleFromCurrentLevel (int levelId) {
        return bundleEventList.Where ((b) => b.StartLevel==levelId).ToList();
    }

    public static bool StartBundle (BundleEventData.BundleType type) {
        // Starts a bundle at most once: an undefined type or a StartTime other than -1 returns
        // false with no change and no event.
        if (bundleInfomation.ContainsKey (type) && bundleInfomation[type].StartTime==-1) {
            bundleInfomation [type].StartTime =  DateTime.UtcNow.Ticks;     
            
            DateTime endDate = new DateTime (bundleInfomation[type].StartTime,DateTimeKind.Utc);

            BundleEventData bundleData = GetExistBundleFromType (type);

            // For example, a DurationInHour of 48 puts EndTime 48 hours of ticks after StartTime.
            endDate = endDate.AddHours(bundleData.DurationInHour);
            
            bundleInfomation [type].EndTime = endDate.Ticks;

            if (BundleEventStarted!=null) {
                BundleEventStarted (type);
            }

            return true;
        }

        return false;
    }

    

    /// <summary>
    /// Despite the name, this is the time left until EndTime; it is negative once expired, and zero
    /// for unknown types and for a bundle that was never started (EndTime -1).
    /// </summary>
    public static TimeSpan GetTimeDifferentFromStartTime(BundleEventData.BundleType type){
        if (bundleInfomation.ContainsKey(type) && bundleInfomation[type].EndTime!=-1)
        {
            DateTime endDate = new DateTime (bundleInfomation[type].EndTime,DateTimeKind.Utc);
            TimeSpan diff = endDate.Subtract(DateTime.UtcNow);
            return diff;
        }
       
        return new TimeSpan (0,0,0);
    }

    public static List<BundleEventData.BundleType> GetAllAvaliableBundleInSaveData () {
        List<BundleEventData.BundleType> _avaliableBundleType = new List<BundleEventData.BundleType> ();

        List<BundleStatusData> statusDataList = bundleInfomation.Values.ToList ();

        // Started bundles whose last visit is not done, whether or not they have expired.
        _avaliableBundleType = statusDataList.Where ((b) => b.StartTime!=-1 && !b.IsLastVisitDone).Select ((s) => s.BundleType).ToList ();
    
        return _avaliableBundleType;
    }

    public static List<BundleEventData.BundleType> GetAllFinishEvenBundleWithoutLastVisit () {
        List<BundleEventData.BundleType> finishedBundleType = new List<BundleEventData.BundleType> ();

        List<BundleStatusData> statusDataList = bundleInfomation.Values.ToList ();

        // Same filter as GetAllAvaliableBundleInSaveData, narrowed to records already flagged
        // finished; expiry is not recomputed here.
        finishedBundleType = statusDataList.Where ((b) => b.StartTime!=-1 && !b.IsLastVisitDone && b.IsEventFinish).Select ((s) => s.BundleType).ToList ();
    
        return finishedBundleType;
    }

    public static BundleEventData GetExistBundleFromType (BundleEventData.BundleType type) {
        return bundleEventList.FirstOrDefault ((b) => b.BundlePackageType==type);
    }

    public static BundleStatusData GetExistBundleStatusDataFromType (BundleEventData.BundleType type) {
        // The indexer throws KeyNotFoundException for a type with no definition in the event list.
        return bundleInfomation [type];
    }

    public static void SaveStatusDataWhenQuit () {
        // Skips saving when Init has not run.
        if (bundleInfomation==null || bundleStatusData==null) {
            return;
        }

        Debug.LogWarning("BundlePackageManager:SaveStatusDataWhenQuit");
        updateBundleStatus (bundleInfomation.Values.ToList ());
        
        String statusData = XML.SerializeObject (bundleStatusData);

        FileManager.SaveUserFile ("BundleStatus.xml",statusData,false);
    }

    public static void PurchaseBundle (BundleEventData.BundleType type) {
        if (bundleInfomation.ContainsKey (type)) {
            // A purchase ends the offer and counts as the last visit, dropping it from both query
            // lists and from HasBundlePopupAtThisLevel; undefined types raise no event.
            bundleInfomation[type].IsEventFinish = true;

            bundleInfomation[type].IsLastVisitDone = true;

            if (BundlePurchased!=null) {
                BundlePurchased (type);
            }
        }
    }

    public static void CheckTimeAndUpdateStatus (BundleEventData.BundleType type, bool isSetLastVisitStatus) {
        // A bundle that was never started (EndTime -1) has not expired.
        if (bundleInfomation.ContainsKey (type) && bundleInfomation[type].EndTime!=-1) {
            if (GetTimeDifferentFromStartTime (type).TotalSeconds<=0) {

                bundleInfomation[type].IsEventFinish = true;
                if (isSetLastVisitStatus) {
                    bundleInfomation[type].IsLastVisitDone = true;
                }
            }
        }
    }

    public static bool GetLastVisitIsDoneStatus (BundleEventData.BundleType type) {
        if (bundleInfomation.ContainsKey (type)) {
            return bundleInfomation [type].IsLastVisitDone;
        }

        // Undefined types report true, so callers treat them as already visited.
        return true;
    }

    static void updateBundleStatus (List<BundleStatusData> currentStatusDatas) {
        bundleStatusData.Clear ();

        DateTime currentTime = DateTime.UtcNow;

        foreach (BundleStatusData statusData in currentStatusDatas) {
            // Records never started are left out of the save, so they return as fresh defaults on
            // the next Init.
            if (statusData.EndTime!=-1) {
                DateTime date = new DateTime (statusData.EndTime, DateTimeKind.Utc);

                // Flags an entry once its EndTime has passed.
                if (currentTime>=date) {
                    statusData.IsEventFinish = true;
                }

                bundleStatusData.Add(statusData);
            }
        }
    }

    static void setupStartTimeFromFile () {

        foreach (BundleEventData bundleData in bundleEventList) {
            // The ContainsKey guard gives a type listed twice in the event list a single default
            // record.
            if (!bundleInfomation.ContainsKey(bundleData.BundlePackageType))
            {
                bundleInfomation.Add(bundleData.BundlePackageType,new BundleStatusData{BundleType = bundleData.BundlePackageType});
            }
        }
        
        foreach (BundleStatusData data in bundleStatusData) {
            if (bundleInfomation.ContainsKey (data.BundleType)) {
                // Saved records for types no longer defined are skipped; if the file holds a type
                // twice, the later record wins.
                bundleInfomation [data.BundleType] = data;
            }
        }
    }
    
    #endregion methods
}

public class BundleStatusData {
    public BundleEventData.BundleType BundleType;
    /// <summary>
    /// Times are UTC ticks, with -1 meaning not yet started.
    /// </summary>
    public long StartTime = -1;
    public long EndTime = -1;
    public bool IsEventFinish = false;
    public bool IsLastVisitDone = false;
}
