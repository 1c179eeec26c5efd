/*
 * Builds and sends named analytics events through AnalyticsCenter for gameplay, shop, tutorial and
 * notification actions. Most methods start from getDefaultParameters, add their own keys and log
 * one or more event names. Several reuse one dictionary, removing and adding keys between sends.
 * In-level events take their level from _lastLevelStarted, which PlayLevel sets, so PlayLevel must
 * run first for them to report the right level. Once-only events rely on
 * PersistentStorage.SetStringIfNotExist, whose return value is treated as true only the first time
 * a key is written.
 */
using System.Collections.Generic;

public class FarmCubeAnalytics : Analytics
{
    /// <summary>
    /// Chooses which of the two daily-task event names DailyTaskAnalytics sends.
    /// </summary>
    public enum DailyTaskAction
    {
        ClaimReward,
        NotCompleted
    }

    public enum PremiumPUBPurchaseAction
    {
        Select,
        Get
    }

    /// <summary>
    /// Chooses the starter-pack event name in StarterPackEvents; only Instantiate also adds the
    /// AutoPopup key.
    /// </summary>
    public enum StaterPackActionType
    {
        Select,
        Close,
        Get,
        Instantiate,
    }

    public enum GameBoardActionType
    {
        ChainCreated,
        HorLineBlastCreated,
        VerLineBlastCreated,
        CrossBlastCreated,
        SuperBlasCreated,
        ChainCreatedAndEnded,
        ShuffleGameBoard,
    }

    public FarmCubeAnalytics()
    {
    }

    /// <summary>
    /// Shared instance, created by getInstance on its first call and returned on every later call.
    /// </summary>
    static FarmCubeAnalytics instance = null;
    public static FarmCubeAnalytics getInstance()
    {
        if (instance == null)
        {
            instance = new FarmCubeAnalytics();
        }
        return instance;
    }
    /// <summary>
    /// Forwards the enum member's name to the inherited GameBoardAction, so ShuffleGameBoard is
    /// sent as "ShuffleGameBoard".
    /// </summary>
    public void FarmGameBoardAction(GameBoardActionType gameBoardAction)
    {
        GameBoardAction(gameBoardAction.ToString());
    }

    //INT, Level number that player play.
    //STRING, PUB ID
    //INT, PUB level
    public void PlayLevel(int levelnumber, string PUBId, int PUBLevel = 0, bool retrying = false, int score = 0, int movesUsed = 0, int moveConstraint = 0)
    {
        // Writing an empty marker per level doubles as the first-play check. Level 12 reports
        // IsFirstTime True on the first call and False on every later call.
        bool isFirstTime = PersistentStorage.SetStringIfNotExist("001_PlayLevel" + levelnumber, string.Empty);
        
        var parameters = getDefaultParameters();
        
        parameters.Add("LevelNumber", padZeroes(levelnumber));
        parameters.Add("IsFirstTime", isFirstTime.ToString());
        // PUBID is added even when it is null; PUBLevel goes with a non-null ID only.
        parameters.Add("PUBID", PUBId);
        if (PUBId != null)
        {
            parameters.Add("PUBLevel", PUBLevel.ToString());
        }
        AnalyticsCenter.getInstance().logEventWithParameters("001_PlayLevel", parameters);

        // The same dictionary is changed after the first send, so later events inherit LevelNumber
        // and the PUB keys. A retry drops the first-time flag and adds the last attempt's score
        // and move counts.
        if (retrying)
        {
            parameters.Remove("IsFirstTime");
            parameters.Remove("FurthestLevel");
            
            parameters.Add("LastScore", score.ToString());
            parameters.Add("MovesUsed", movesUsed.ToString());
            parameters.Add("MoveConstraint", moveConstraint.ToString());
            
            AnalyticsCenter.getInstance().logEventWithParameters("002_RetryLevel", parameters);
        }

        // This runs after the retry block, so when retrying is also true this event carries
        // LastScore, MovesUsed and MoveConstraint as well.
        if (isFirstTime)
        {
            parameters.Remove("IsFirstTime");
            AnalyticsCenter.getInstance().logEventWithParameters("104_LevelPlayFirst", parameters);
        }
        // Stored for the result and in-level events, which take no level argument.
        _lastLevelStarted = levelnumber;
    }

    //INT, Please record player total score
    //INT, Please record player moves Used.
    //STRING, number of moves constraint.
    //STRING, the current PUBID.
    //INT, play count, sent the first time the level is won.
    public void LevelSuccess(int score, int movesUsed, string moveConstraint, string pubID, int playCount = 0)
    {
        var parameters = getDefaultParameters();
        // Uses the level from the last PlayLevel call, not a parameter.
        parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
        parameters.Add("Result", "Success");
        AnalyticsCenter.getInstance().logEventWithParameters("103_LevelPlayed", parameters);

        // Levels 4 to 8 also get a once-per-level event that LevelFailed shares, so only the first
        // outcome for such a level is recorded.
        if (_lastLevelStarted >= 4 && _lastLevelStarted <= 8)
        {
            WinOrLoseForLevel(_lastLevelStarted);
        }

        // Result is dropped, so the success event carries score, moves and PUB data on top of the
        // level number.
        parameters.Remove("Result");
        parameters.Add("Score", score.ToString());
        parameters.Add("MovesUsed", movesUsed.ToString());
        parameters.Add("MoveConstraint", moveConstraint);
        parameters.Add("PUBID", pubID);
        AnalyticsCenter.getInstance().logEventWithParameters("101_LevelSuccess", parameters);

        // This marker key differs from PlayLevel's, so its own first-time check fires only on the
        // first win of that level.
        if (PersistentStorage.SetStringIfNotExist("LevelSuccessFirst_" + padZeroes(_lastLevelStarted), string.Empty))
        {
            parameters.Remove("FurthestLevel");
            parameters.Add("PlayCount",playCount.ToString());
            AnalyticsCenter.getInstance().logEventWithParameters("105_LevelSuccessFirst", parameters);
        }
    }

    /// <summary>
    /// Levels the failed.
    /// </summary>
    /// <param name='score'>
    /// Player's score.
    /// </param>
    /// <param name='totalPercentageOfCompletion'>
    /// Ratio between 0 and 1 of all items complete
    /// </param>
    /// <param name='animalObjectivePercentComplete'>
    /// Each value between 0 and 1 of percentages completed
    /// for each animal objective - ordered as in layout 
    /// </param>
    /// <param name='eggcelletnObjectivePercentComplete'>
    /// Each value between 0 and 1 of percentages completed
    /// for each eggcelletnObjectivePercentComplete objective - ordered as in layout
    /// </param>
    /// <param name='otherObjectivePercentComplete'>
    /// Each value between 0 and 1 of percentages completed
    /// for other objectives - ordered as in layout
    /// </param>
    //INT 1, Level number that player play.
    //INT 2, Please record player score.
    //INT 3, The average percentage of completion for all objectives [0-100].
    //Objective0N, PercentComplete of each objective [0-100].
    public void LevelFailed(int score, float totalPercentageOfCompletion, Dictionary<string, float> animalObjectivePercentComplete, Dictionary<string, float> eggcelletnObjectivePercentComplete, Dictionary<string, float> otherObjectivePercentComplete)
    {
        var generalObjectiveParameter = "Objective0";
        var objectiveIndex = 1;

        // A plain dictionary rather than the default parameters, so both events from this method
        // carry only the keys added here.
        var parameters = new Dictionary<string, string>();
        parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
        parameters.Add("Result", "Failure");
        AnalyticsCenter.getInstance().logEventWithParameters("103_LevelPlayed", parameters);

        if (_lastLevelStarted >= 4 && _lastLevelStarted <= 8)
        {
            WinOrLoseForLevel(_lastLevelStarted);
        }

        parameters.Remove("Result");
        parameters.Add("Score", score.ToString());
        // Sum of per-objective completion, each objective capped at 1, later averaged over all
        // objectives.
        var percentageComplete = 0f;
        
        // Objectives are numbered across all three dictionaries in this order: other, then animal,
        // then eggcelletn. That gives keys Objective01, Objective02 and so on, and the tenth
        // becomes Objective010.
        if (otherObjectivePercentComplete.Count != 0)
        {
            foreach (KeyValuePair<string, float> item in otherObjectivePercentComplete)
            {
                // The sent per-objective value is not capped, so 1.2 is sent as "120", while the
                // sum below counts it as 1.
                parameters.Add(generalObjectiveParameter + objectiveIndex.ToString(), (item.Value * 100).ToString());
                if (item.Value >= 1)
                {
                    percentageComplete += 1;
                }
                else
                {
                    percentageComplete += item.Value;
                }
                objectiveIndex++;
            }
        }
        if (animalObjectivePercentComplete.Count != 0)
        {
            foreach (KeyValuePair<string, float> item in animalObjectivePercentComplete)
            {
                parameters.Add(generalObjectiveParameter + objectiveIndex.ToString(), (item.Value * 100).ToString());
                if (item.Value >= 1)
                {
                    percentageComplete += 1;
                }
                else
                {
                    percentageComplete += item.Value;
                }
                objectiveIndex++;
            }
        }
        if (eggcelletnObjectivePercentComplete.Count != 0)
        {
            foreach (KeyValuePair<string, float> item in eggcelletnObjectivePercentComplete)
            {
                parameters.Add(generalObjectiveParameter + objectiveIndex.ToString(), (item.Value * 100).ToString());
                if (item.Value >= 1)
                {
                    percentageComplete += 1;
                }
                else
                {
                    percentageComplete += item.Value;
                }
                objectiveIndex++;
            }
        }
        // objectiveIndex ends one past the objective count. Example: other {0.5}, animal {1.2},
        // eggcelletn empty gives a sum of 0.5 + 1 = 1.5 and an index of 3, so 1.5 * 100 / 2 = 75.
        // With no objectives at all the divisor is 0 and the float result is NaN.
        percentageComplete = percentageComplete * 100 / (objectiveIndex - 1);
        parameters.Add("PercentComplete", percentageComplete.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("102_LevelFailed", parameters);
    }



    #region Event

    //FromScreen is "ComingSoonScreen" when coming from the coming soon screen, otherwise "Setting"
    public void VisitFaceBook(ScreenType fromscreen)
    {
        var parameters = getDefaultParameters();
        // Every screen other than ComingSoonScreen is reported as Setting.
        parameters.Add("FromScreen", fromscreen == ScreenType.ComingSoonScreen ? "ComingSoonScreen" : "Setting");
        AnalyticsCenter.getInstance().logEventWithParameters("003_VisitFB", parameters);
    }

    public void SelectRefillHeart(int levelNumber, ScreenType fromScreen)
    {
        var parameters = getDefaultParameters();

        parameters.Add("LevelNumber", padZeroes(levelNumber));
        // FromScreen is the enum member's name.
        parameters.Add("FromScreen", fromScreen.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("210_SelectRefillHeart", parameters);
    }

    public void GetRefillHeart(int levelNumber, ScreenType fromScreen)
    {
        var parameters = getDefaultParameters();

        parameters.Add("LevelNumber", padZeroes(levelNumber));
        parameters.Add("FromScreen", fromScreen.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("211_GetRefillHeart", parameters);
    }

    public void HeartOut()
    {
        var parameters = getDefaultParameters();
        // The first call stores the current level under the marker key and also sends the
        // first-time event. The general heart-out event is sent on every call.
        bool isFirstTime = PersistentStorage.SetStringIfNotExist("004_HeartOutFirst", "LevelNumber" + padZeroes(_lastLevelStarted));
        parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
        if (isFirstTime)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("004_HeartOutFirst", parameters);
        }
        AnalyticsCenter.getInstance().logEventWithParameters("005_HeartOut", parameters);
    }

    public void ViewThisScreenFrom(ScreenType openedScreen, ScreenType fromScreen)
    {
        var parameters = getDefaultParameters();

        // Only these five screens produce an event, and only the gold shop adds FromScreen; any
        // other openedScreen logs nothing.
        if (openedScreen == ScreenType.PermaShopScreen)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("201_ViewPermaShop", parameters);
        }
        else if (openedScreen == ScreenType.GoldShopScreen)
        {
            parameters.Add("FromScreen", fromScreen.ToString());
            AnalyticsCenter.getInstance().logEventWithParameters("202_ViewGoldAdventure", parameters);
        }
        else if (openedScreen == ScreenType.CreditsScreen)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("401_ViewCredits", parameters);
        }
        else if (openedScreen == ScreenType.EULAScreen)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("402_ViewEULA", parameters);
        }
        else if (openedScreen == ScreenType.SupportScreen)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("403_ViewSupport", parameters);
        }
    }

    //INT Level number that player play.
    public void SelectAddPlusFiveMoves(ScreenType fromScreen)
    {
        var parameters = getDefaultParameters();
        // The level comes from the last PlayLevel call.
        parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
        parameters.Add("FromScreen", fromScreen.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("212_SelectAddMove", parameters);
    }

    //INT Level number that player play.
    public void GetPlusFiveMoves()
    {
        var parameters = getDefaultParameters();
        parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
        AnalyticsCenter.getInstance().logEventWithParameters("213_GetAddMove", parameters);
    }

    //STRING, iOS or Android product ID.
    public void SelectGold(string productID)
    {
        var parameters = getDefaultParameters();
        parameters.Add("ProductID", productID);
        // The product ID is appended to the event name, giving each product its own event as well
        // as the ProductID key.
        AnalyticsCenter.getInstance().logEventWithParameters("207_SelectGold_Pack_" + productID, parameters);
    }

    //STRING, IOS or Android product ID
    //INT, Amount of Gold received
    public void GetGold(string productID, int goldAmount, ScreenType fromScreen)
    {
        var parameters = getDefaultParameters();
        parameters.Add("FromScreen", fromScreen.ToString());
        parameters.Add("ProductID", productID);
        parameters.Add("GoldAmount", goldAmount.ToString());
        // Two sends with the same parameters: one general event and one per product.
        AnalyticsCenter.getInstance().logEventWithParameters("203_GetGold", parameters);
        AnalyticsCenter.getInstance().logEventWithParameters("208_GetGold_Pack_" + productID, parameters);

        // Sent only the first time this marker key is written, with the same parameters as the two
        // events above.
        if (PersistentStorage.SetStringIfNotExist("FirstGoldPurchaseDone", string.Empty))
        {
            AnalyticsCenter.getInstance().logEventWithParameters("206_FirstGoldPurchase", parameters);
        }
    }

    public void ChainCreated(int cubeType, int chainCount)
    {
        var parameters = getDefaultParameters();
        // Level is taken from the last PlayLevel call; the cube type and chain length are sent as
        // plain integers.
        parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
        parameters.Add("CubesType", cubeType.ToString());
        parameters.Add("ChainCount", chainCount.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("131_ChainCreated", parameters);
    }

    public void ChainCreatedAndEnded(int cubeType, int chainCount)
    {
        var parameters = getDefaultParameters();
        parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
        parameters.Add("CubesType", cubeType.ToString());
        parameters.Add("ChainCount", chainCount.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("131_ChainCreated", parameters);
    }

    public void CubeChangedStage(int stage, int cubeType, int count)
    {
        var parameters = getDefaultParameters();
        parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
        parameters.Add("CubeType", cubeType.ToString());
        parameters.Add("TotalCount", count.ToString());
        // Only stages 2, 3 and 4 have events; any other stage value sends nothing.
        if (stage == 2)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("138_Stage2CubeCreated", parameters);
        }
        else if (stage == 3)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("139_Stage3CubeCreated", parameters);
        }
        else if (stage == 4)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("140_Stage4CubeCreated", parameters);
        }
    }


    //INT, Level number that player play. Not zero padded.
    public void QuitLevel(int levelNumber, int movesUsed = 0, int movesConstraint = 0)
    {
        var parameters = getDefaultParameters();
        // Unlike the other level events, the level number is not passed through padZeroes.
        parameters.Add("LevelNumber", levelNumber.ToString());
        parameters.Add("MovesConstraint", movesConstraint.ToString());
        parameters.Add("MovesUsed", movesUsed.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("106_QuitLevel", parameters);
    }


    //STRING, the current PUBID
    //INT, the PUBID level PLAYER is going to upgrade
    public void PUBUpgrade(string pubID, int pubLevel)
    {
        var parameters = getDefaultParameters();
        parameters.Add("PUBID", pubID);
        // As in PlayLevel, PUBLevel is sent only with a non-null ID.
        if (pubID != null)
        {
            parameters.Add("PUBLevel", pubLevel.ToString());
        }
        AnalyticsCenter.getInstance().logEventWithParameters("111_PUBUpgrade", parameters);
    }
    
    
    //STRING, the current PUBID
    //INT, the PUBID level user is currently in
    //INT, amount of beans player want to get
    //STRING, True or False, indicate if the purchase does successful
    public void PUBBuyBeans(string pubID, int pubLevel, int beanAmount, bool successPurchase)
    {
        var parameters = getDefaultParameters();
        parameters.Add("PUBID", pubID);
        // Unlike PUBUpgrade, PUBLevel is added whatever the ID.
        parameters.Add("PUBLevel", pubLevel.ToString());
        parameters.Add("BeanAmount", beanAmount.ToString());
        parameters.Add("SuccessPurchase", successPurchase.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("112_BuyBeans", parameters);
    }


    //STRING, Level number that player played
    //STRING, the current PUBID. 
    //INT, the current PUBID level. 
    //INT, the counter of how many time player used this PUB in this level
    //STRING, Score or BadBuy for the outcome of PUB activation
    public void PUBActionUsage(string levelNumber, string pubID, int pubLevel, int pubActivationCounter, string result)
    {
        var parameters = getDefaultParameters();
        parameters.Add("PUBID", pubID);
        if (pubID != null)
        {
            parameters.Add("PUBLevel", pubLevel.ToString());
        }
        parameters.Add("PUBActivation", pubActivationCounter.ToString());
        parameters.Add("Result", result);
        // The level arrives as a string and is sent as given.
        parameters.Add("LevelNumber", levelNumber);
        AnalyticsCenter.getInstance().logEventWithParameters("110_PUBAction", parameters);
    }

    //ENUM, Select; Get
    public void LogEventWithPUBId(string pubID, PremiumPUBPurchaseAction action)
    {
        var parameters = getDefaultParameters();
        parameters.Add("PUBID", pubID);

        // Select and Get map to separate event names that share the PUBID key.
        if (action == PremiumPUBPurchaseAction.Get)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("221_GetBuyPUB", parameters);
        }
        else if (action == PremiumPUBPurchaseAction.Select)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("220_SelectBuyPUB", parameters);
        }
    }

    public void StarterPackEvents(StaterPackActionType starterPackActionType, System.TimeSpan timeLeft, int HeartLeft, bool autoSpawn = false)
    {
        var parameters = getDefaultParameters();
        // For example, 90.456 seconds left is sent as "90.46".
        parameters.Add("TimeLeft", timeLeft.TotalSeconds.ToString("0.00")); // round to hundredths of a second
        parameters.Add("HeartLeft", HeartLeft.ToString());

        if (starterPackActionType == StaterPackActionType.Select)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("214_SelectStarterPack", parameters);
        }
        else if (starterPackActionType == StaterPackActionType.Close)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("215_CloseStarterPack", parameters);
        }
        else if (starterPackActionType == StaterPackActionType.Get)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("216_GetStarterPack", parameters);
        }
        else if (starterPackActionType == StaterPackActionType.Instantiate)
        {
            // Only the instantiate event records whether the popup appeared on its own.
            parameters.Add("AutoPopup", autoSpawn.ToString());
            AnalyticsCenter.getInstance().logEventWithParameters("217_StarterPackInstantiated", parameters);
        }
    }

    public void OpenDailyFarmTask(bool notificationWasOn)
    {
        var parameters = getDefaultParameters();
        parameters.Add("NotificationWasOn", notificationWasOn.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("402_OpenDailyFarmTask", parameters);
    }

    public void DailyTaskAnalytics(string id, int tier, int reward, DailyTaskAction info)
    {
        var parameters = getDefaultParameters();
        parameters.Add("DTID", id);
        parameters.Add("DailyTaskTier", tier.ToString());
        parameters.Add("RewardCollected", reward.ToString());

        // The same three keys go with either outcome; only the event name differs.
        if (info == DailyTaskAction.ClaimReward)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("400_ClaimedDailyTaskReward", parameters);
        }
        else if (info == DailyTaskAction.NotCompleted)
        {
            AnalyticsCenter.getInstance().logEventWithParameters("403_NotFinishedDailyTasks", parameters);
        }
    }

    public void SubmitEvent(string genericEvent)
    {
        var parameters = getDefaultParameters();
        // The caller supplies the full event name, and only the default parameters are sent.
        AnalyticsCenter.getInstance().logEventWithParameters(genericEvent, parameters);
    }

    /// <summary>
    /// Opened via local notification.
    /// </summary>
    ///<param name="extraData">Extra data.</param>
    public void OpenViaLocalNotification(string extraData)
    {
        var parameters = getDefaultParameters();
        // The notification's extra data is sent under the ID key.
        parameters.Add("ID", extraData);
        AnalyticsCenter.getInstance().logEventWithParameters("500_LocalNotification", parameters);
    }



    public void UnityRewardVideo(string location)
    {
        var parameters = getDefaultParameters();
        parameters.Add("Location", location);
        AnalyticsCenter.getInstance().logEventWithParameters("218_UnityRewardVideo", parameters);
    }

    public void UnityRewardVideoSuccess(string location)
    {
        var parameters = getDefaultParameters();
        parameters.Add("Location", location);
        AnalyticsCenter.getInstance().logEventWithParameters("219_UnityRewardVideoSuccess", parameters);
    }

    public void TutorialStep(string location, string step, string method)
    {
        var parameters = getDefaultParameters();
        parameters.Add("Location", location);
        parameters.Add("Step", step);
        parameters.Add("Method", method);
        AnalyticsCenter.getInstance().logEventWithParameters("600_TutorialStep", parameters);
    }

    public void TutorialStepPassed(string location, string step, float timePassed)
    {
        var parameters = getDefaultParameters();
        parameters.Add("Location", location);
        parameters.Add("Step", step);
        parameters.Add("TimePassed", timePassed.ToString());
        AnalyticsCenter.getInstance().logEventWithParameters("601_TutorialStepPassed", parameters);
    }

       

    /// <summary>
    /// These three events should only happen once for each of the first three levels
    /// </summary>
    public void WinFirstTimeForFirstTwoLevel(int levelNumber)
    {
        // Maps a level to its event prefix, so level 2 gives "604_WinLevel2".
        Dictionary<int, string> eventNameDict = new Dictionary<int, string>
        {
            { 1, "603" },
            { 2, "604" },
            { 3, "607" }
        };

        // The range test runs first, so levels outside 1 to 3 never reach the dictionary lookup or
        // write a marker. Each of those levels is sent once.
        if (levelNumber >= 1 && levelNumber <= 3 && PersistentStorage.SetStringIfNotExist("WinLevel " + levelNumber + "FirstTime", "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters(eventNameDict[levelNumber] + "_WinLevel" + levelNumber, getDefaultParameters());
        }
    }

    /// <summary>
    /// These events should only happen once for each level
    /// </summary>

    public void WinOrLoseForLevel(int levelNumber)
    {
        // Maps a level to its prefix, so level 6 gives "613_WinOrLoseLevel6".
        Dictionary<int, string> eventNameDict = new Dictionary<int, string>
        {
            { 4, "609" },
            { 5, "611" },
            { 6, "613" },
            { 7, "615" },
            { 8, "617" }
        };
        // The marker is shared by wins and losses, so only the first result for each level is
        // sent.
        if (levelNumber >= 4 && levelNumber <= 8
              && PersistentStorage.SetStringIfNotExist(
                  "WinOrLoseForLevel" + levelNumber, "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters(eventNameDict[levelNumber] + "_WinOrLoseLevel" + levelNumber, getDefaultParameters());
        }
    }

    public void SpawnBriefingScreenFirstTimeForLevel(int levelNumber)
    {
        // Only level 3 has a briefing event, sent once.
        if (levelNumber == 3 && PersistentStorage.SetStringIfNotExist("SpawnBriefingLevel3FirstTime", "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters("605_BreifingLevel3", getDefaultParameters());
        }
    }

    /// <summary>
    /// This should only happen once when the game launches
    /// </summary>

    public void StartFC()
    {
        // The marker is written before the event is logged, so later calls skip both the event and
        // the time stamp.
        if (PersistentStorage.SetStringIfNotExist("StartFCRecorded", "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters("600_StartFC", getDefaultParameters());
            // Saves the UTC start time that FinishLoading reads.
            PersistentStorage.SetString("StartedFCTime", System.DateTime.UtcNow.ToString());
        }
    }

    /// <summary>
    /// This should only happen once when the launching loading finishes
    /// </summary>

    public void FinishLoading()
    {
        // Exists is checked first. With no stored start time, nothing is logged and the
        // FinishLoading marker stays unwritten, so the event can still fire on a later call.
        if (PersistentStorage.Exists("StartedFCTime") && PersistentStorage.SetStringIfNotExist("FinishLoadinedChecked", "true"))
        {
            var parameters = getDefaultParameters();
            System.DateTime startedTime = System.DateTime.Parse(PersistentStorage.GetString("StartedFCTime"));
            // Seconds since the stored start; 12.3456 is sent as "12.35" under TimPassed.
            float passedSeconds = (float)(System.DateTime.UtcNow - startedTime).TotalSeconds;
            parameters.Add("TimPassed", passedSeconds.ToString("0.00"));
            AnalyticsCenter.getInstance().logEventWithParameters("601_FinishLoading", parameters);
        }
    }


    /// <summary>
    /// Logs the tutorial completion event for the given level
    /// </summary>
    public void TutorialComplete(int levelNumber = 0)
    {
        // Level 2 and levels above 8 have no entry, so the lookup throws KeyNotFoundException for
        // them. This method has no once-only marker and logs on every call.
        Dictionary<int, string> eventNameDict = new Dictionary<int, string>
        {
            { 0, "618" },
            { 1, "602" },
            { 3, "606" },
            { 4, "608" },
            { 5, "610" },
            { 6, "612" },
            { 7, "614" },
            { 8, "616" }
        };

        // Example: the default level 0 gives "618_FinishTutorialLevel0".
        AnalyticsCenter.getInstance().logEventWithParameters(eventNameDict[levelNumber] + "_FinishTutorialLevel" + levelNumber, getDefaultParameters());
    }

    /// <summary>
    /// These events should only happen once for each level
    /// </summary>
    public void StartOrEnterLevel(int levelNumber = 0, bool isStartEvent = true)
    {
        // Only levels 6 to 9 have events; every other level returns at once.
        if (levelNumber < 6 || levelNumber > 9)
        {
            return;
        }
        Dictionary<int, string> eventNameDict = new Dictionary<int, string>
        {
            { 6, "611" },
            { 7, "613" },
            { 8, "615" },
            { 9, "620" }
        };
        if (!eventNameDict.ContainsKey(levelNumber))
        {
            return;
        }
        // Start and enter use separate markers, so each level can send one of each. The letter
        // follows the prefix, so level 6 gives "611a_StartLevel6" or "611b_EnterLevel6".
        if (isStartEvent && PersistentStorage.SetStringIfNotExist("StartLevel" + levelNumber, "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters(eventNameDict[levelNumber] + "a_StartLevel" + levelNumber,
                getDefaultParameters());
        }
        else if (!isStartEvent && PersistentStorage.SetStringIfNotExist("EnterLevel" + levelNumber, "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters(eventNameDict[levelNumber] + "b_EnterLevel" + levelNumber,
                getDefaultParameters());
        }
    }

    /// <summary>
    /// These two events should only happen once
    /// </summary>
    public void EnterORExistPUBCenter(bool isEnter = true)
    {
        // Enter and exit use separate markers, and each is sent once.
        if (isEnter && PersistentStorage.SetStringIfNotExist("EnterPUBCenter", "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters("619a_EnterPUBCenter", getDefaultParameters());
        }
        else if (!isEnter && PersistentStorage.SetStringIfNotExist("ExitPUBCenter", "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters("619b_ExitPUBCenter", getDefaultParameters());
        }
    }

    public void FBConnectClose()
    {
        // Sent only the first time the marker is written.
        if (PersistentStorage.SetStringIfNotExist("FBConnectClose", "true"))
        {
            AnalyticsCenter.getInstance().logEventWithParameters("6_FBConnectClose", getDefaultParameters());
        }
    }

    #endregion
}
