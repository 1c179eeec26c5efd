/*
 * Manages a set of daily quests drawn from a fixed pool. The chosen set is persisted under the
 * storage key "dailyQuests" and replaced when the stored copy is incomplete or from an earlier
 * calendar day. After construction, Init must be called: it builds the pool, loads or regenerates
 * today's set, and subscribes to FarmEventCenter so every fired event is forwarded to each daily
 * quest. Progress is saved when a level succeeds or a quest is claimed. The stored copy is
 * reloaded when a level starts, so unsaved in-memory progress is dropped at that point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestSystem
{
    /// <summary>
    /// Size of a complete daily set. Refresh treats any other stored count as invalid, while the
    /// tier check in generateNewDailyQuests only works for three picks, since it compares the third
    /// pick with the first two.
    /// </summary>
    private const int DAILY_QUEST_COUNT = 3;

    private ILocalStorage localStorage;
    private IFarmTasksInfo farmTasksInfo;

    /// <summary>
    /// Every quest a day can be drawn from; null until Init runs generateQuestList.
    /// </summary>
    private List<IQuest> questPoolList;
    /// <summary>
    /// Today's set; Refresh, generateNewDailyQuests and a LevelStart event each replace this
    /// reference with a new object.
    /// </summary>
    private QuestList dailyQuests;

    private ISoftCurrencyController softCurrency;

    /// <summary>
    /// Size of the whole pool, not of today's set; it throws before Init because the pool is still
    /// null.
    /// </summary>
    public int TotalQuestCount
    {
        get { return questPoolList.Count; }
    }

    /// <summary>
    /// Only stores the dependencies; nothing is loaded or subscribed until Init.
    /// </summary>
    public DailyQuestSystem(IFarmTasksInfo farmTasksInfo, ILocalStorage localStorage, ISoftCurrencyController softCurrency)
    {
        this.softCurrency = softCurrency;
        this.farmTasksInfo = farmTasksInfo;
        this.localStorage = localStorage;
    }

    /// <summary>
    /// The pool must exist before Refresh, because Refresh may call generateNewDailyQuests, which
    /// filters the pool.
    /// </summary>
    public void Init()
    {
        generateQuestList();
        this.Refresh();
        // Removing the handler before adding it keeps a second Init call from subscribing twice,
        // which would forward each event to the quests two times.
        FarmEventCenter.EventFired -= handleEventFired;
        FarmEventCenter.EventFired += handleEventFired;
    }


    /// <summary>
    /// Loads the stored set and keeps it unless it is incomplete or stale. In either of those cases
    /// a new set is generated and saved, replacing the loaded one.
    /// </summary>
    public void Refresh()
    {
        dailyQuests = localStorage.LoadUserData<QuestList>("dailyQuests", true);

        // A new day means the current date is later and its calendar date differs. For example, a
        // set made on the 14th at 23:50 counts as old on the 15th at 00:10.
        bool isDateDifferent = farmTasksInfo.GetDate().Subtract(dailyQuests.DateCreated).Ticks > 0 && !(dailyQuests.DateCreated.Date == farmTasksInfo.GetDate().Date);
        // Regenerates on a wrong count too, so a set saved with fewer than three quests (the pool
        // ran short) is rebuilt on the next Refresh.
        if (dailyQuests.Count != DAILY_QUEST_COUNT || isDateDifferent)
        {
            // Analytics are only sent for a full set that expired by date, not for a set rebuilt
            // because of its count.
            if (isDateDifferent && dailyQuests.Count == DAILY_QUEST_COUNT)
            {
                //if any daily task is completed but not claimed
                foreach (var quest in dailyQuests.AllQuests)
                {
                    // Sends at most one event however many quests were finished but left
                    // unclaimed, because the loop breaks at the first one.
                    if (quest.IsClaimable && !quest.HasBeenClaimed)
                    {
                        FarmCubeAnalytics.getInstance().SubmitEvent("401_NotClaimedDailyTaskRewards");
                        break;
                    }
                }

                foreach (var quest in dailyQuests.AllQuests)
                {
                    // Unlike the loop above, this one logs each quest that was neither completed
                    // nor claimed separately.
                    if (!quest.HasBeenClaimed && !quest.IsClaimable)
                    {
                        FarmCubeAnalytics.getInstance().DailyTaskAnalytics(quest.Id, quest.Tier, quest.Reward,FarmCubeAnalytics.DailyTaskAction.NotCompleted);
                    }
                }
            }

            generateNewDailyQuests();
        }
    }

    /// <summary>
    /// Every daily quest sees every event first. Only afterwards is the set saved or reloaded, so
    /// the save on LevelSuccess includes the progress from that same event.
    /// </summary>
    private void handleEventFired(FarmEvent farmEvent, int[] args)
    {
        dailyQuests.AllQuests.ForEach(quest => quest.HandleEvent(farmEvent, args));

        if (farmEvent == FarmEvent.LevelSuccess)
        {
            // Progress reaches storage only when a level succeeds or a quest is claimed.
            localStorage.SaveUserData(dailyQuests, "dailyQuests");
        }

        if (farmEvent == FarmEvent.LevelStart)
        {
            // Replaces the in-memory set with the stored one, so progress after the last save, and
            // this LevelStart's own handling, is discarded.
            dailyQuests = localStorage.LoadUserData<QuestList>("dailyQuests", true);
        }
    }

    /// <summary>
    /// Returns the live object, so a caller holding it sees progress but keeps the old object after
    /// the set is replaced.
    /// </summary>
    public QuestList GetTodaysQuests()
    {
        return dailyQuests;
    }

    /// <summary>
    /// Throws unless the quest is claimable and not yet claimed, which covers an unfinished quest
    /// as well as a repeated claim.
    /// </summary>
    public void ClaimQuest(IQuest quest)
    {
        if (!quest.HasBeenClaimed && quest.IsClaimable)
        {
            // Currency is granted before the quest is marked and saved. If saving fails, the
            // reward has already been given.
            softCurrency.Reward(quest.Reward);
            quest.Claim();
            localStorage.SaveUserData(dailyQuests, "dailyQuests");
        }
        else
        {
            throw new InvalidOperationException("Cannot claim already claimed quests");
        }
    }

    /// <summary>
    /// Builds a fresh set from the quests whose Validate passes for the current farm state, dates
    /// it and saves it.
    /// </summary>
    private void generateNewDailyQuests()
    {
        var filteredQuestList = questPoolList.FindAll(quest => quest.Validate(farmTasksInfo));

        // Range(1, 11) returns an integer from 1 to 10, so values 1 and 2 make this a 20% chance.
        // In that case tier-3 quests are left out of today's draw.
        if (UnityEngine.Random.Range(1, 11) <= 2)
        {
            filteredQuestList = filteredQuestList.FindAll(quest => quest.Tier < 3);
        }

        this.dailyQuests = new QuestList();
        this.dailyQuests.GenerateDefaultData();

        // Stops early when candidates run out, so the set can end up with fewer than three quests.
        for (var i = 0; i < DAILY_QUEST_COUNT && filteredQuestList.Count > 0; i++)
        {
            var questIndex = UnityEngine.Random.Range(0, filteredQuestList.Count);
            // For the third pick, if the first two share a tier and the candidate has it too, the
            // candidate is discarded and i-- repeats this slot. For example, with tiers 1 and 1
            // chosen, a tier-1 candidate is removed and another is drawn; if only tier-1
            // candidates remain, all are discarded and the set keeps two quests.
            if (i == 2)
            {
                //avoiding 3 quests of same tier
                if (dailyQuests[0].Tier == dailyQuests[1].Tier && filteredQuestList[questIndex].Tier == dailyQuests[0].Tier)
                {
                    i--;
                    filteredQuestList.RemoveAt(questIndex);
                    continue;
                }
            }

            // Removing each chosen quest from the candidates means no quest can appear twice in
            // one day.
            dailyQuests.Add(filteredQuestList[questIndex]);
            filteredQuestList.RemoveAt(questIndex);
        }

        // Refresh compares this date with the current one to decide when the set expires.
        this.dailyQuests.DateCreated = farmTasksInfo.GetDate();
        localStorage.SaveUserData(dailyQuests, "dailyQuests");
    }

    /// <summary>
    /// Creates new quest objects on each call, so calling Init again discards any progress held by
    /// the old pool objects.
    /// </summary>
    private void generateQuestList()
    {
        questPoolList = new List<IQuest>()
        {
            #region Type 1
            //TYPE 1 Collect Cube
            #region Tier 1

            //collect 50 objective
            new QuestCollect(1, "DT_1_001", "Cube Collector", "Collect 50 Chickens", FarmEvent.CollectCubeChicken, 50, 300, 3),
            new QuestCollect(1, "DT_1_002", "Cube Collector", "Collect 50 Cow", FarmEvent.CollectCubeCow, 50, 300, 3),
            new QuestCollect(1, "DT_1_003", "Cube Collector", "Collect 50 Goat", FarmEvent.CollectCubeGoat, 50, 300, 3),
            new QuestCollect(1, "DT_1_004", "Cube Collector", "Collect 50 Pig", FarmEvent.CollectCubePig, 50, 300, 3),
            new QuestCollect(1, "DT_1_005", "Cube Collector", "Collect 50 Sheep", FarmEvent.CollectCubeSheep, 50, 300, 3),
            new QuestCollect(1, "DT_1_006", "Cube Collector", "Collect 50 Turkey", FarmEvent.CollectCubeTurkey, 50, 300, 3),

            //collect 20 in no of level objective
            new QuestCollect(1, "DT_1_007",
                "Cube Collector Turbo",
                "Collect 20 Chicken in any level",
                FarmEvent.CollectCubeChicken,
                20,
                300,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),

            new QuestCollect(1, "DT_1_008",
                "Cube Collector Turbo",
                "Collect 20 Cow in any level",
                FarmEvent.CollectCubeCow,
                20,
                300,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),

            new QuestCollect(1, "DT_1_009",
                "Cube Collector Turbo",
                "Collect 20 Goat in any level",
                FarmEvent.CollectCubeGoat,
                20,
                300,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),
            new QuestCollect(1, "DT_1_010",
                "Cube Collector Turbo",
                "Collect 20 Pig in any level",
                FarmEvent.CollectCubePig,
                20,
                300,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),
            new QuestCollect(1, "DT_1_011",
                "Cube Collector Turbo",
                "Collect 20 Sheep in any level",
                FarmEvent.CollectCubeSheep,
                20,
                300,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),
            new QuestCollect(1, "DT_1_012",
                "Cube Collector Turbo",
                "Collect 20 Turkey in any level",
                FarmEvent.CollectCubeTurkey,
                20,
                300,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),

            #endregion Tier 1

            #region Tier 2

            new QuestCollect(2, "DT_2_001", "Big Cube Collector", "Collect 30 Stage 4 Chickens", FarmEvent.CollectCubeChickenStage4, 30, 500, 3),
            new QuestCollect(2, "DT_2_002", "Big Cube Collector", "Collect 30 Stage 4 Cows", FarmEvent.CollectCubeCowStage4, 30, 500, 3),
            new QuestCollect(2, "DT_2_003", "Big Cube Collector", "Collect 30 Stage 4 Goats", FarmEvent.CollectCubeGoatStage4, 30, 500, 3),
            new QuestCollect(2, "DT_2_004", "Big Cube Collector", "Collect 30 Stage 4 Pigs", FarmEvent.CollectCubePigStage4, 30, 500, 3),
            new QuestCollect(2, "DT_2_005", "Big Cube Collector", "Collect 30 Stage 4 Sheeps", FarmEvent.CollectCubeSheepStage4, 30, 500, 3),
            new QuestCollect(2, "DT_2_006", "Big Cube Collector", "Collect 30 Stage 4 Turkeys", FarmEvent.CollectCubeTurkeyStage4, 30, 500, 3),

            new QuestCollect(2, "DT_2_007",
                "Big Cube Collector Turbo",
                "Collect 10 Stage 4 Chickens in any level",
                FarmEvent.CollectCubeChickenStage4,
                10,
                500,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),

            new QuestCollect(2, "DT_2_008",
                "Big Cube Collector Turbo",
                "Collect 10 Stage 4 Cows in any level",
                FarmEvent.CollectCubeCowStage4,
                10,
                500,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),

            new QuestCollect(2, "DT_2_009",
                "Big Cube Collector Turbo",
                "Collect 10 Stage 4 Goats in any level",
                FarmEvent.CollectCubeGoatStage4,
                10,
                500,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),
            new QuestCollect(2, "DT_2_010",
                "Big Cube Collector Turbo",
                "Collect 10 Stage 4 Pigs in any level",
                FarmEvent.CollectCubePigStage4,
                10,
                500,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),
            new QuestCollect(2, "DT_2_011",
                "Big Cube Collector Turbo",
                "Collect 10 Stage 4 Sheeps in any level",
                FarmEvent.CollectCubeSheepStage4,
                10,
                500,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),
            new QuestCollect(2, "DT_2_012",
                "Big Cube Collector Turbo",
                "Collect 10 Stage 4 Turkeys in any level",
                FarmEvent.CollectCubeTurkeyStage4,
                10,
                500,
                3,
                new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed},
                true),

            #endregion Tier 2

            #endregion Type 1

            #region Type 2
            //TYPE 2 Collect CropReward

            #region tier 1

            new QuestCollect(1, "DT_1_013", "Hay Harvest", "Destroy 20 Wheat", FarmEvent.DestroyWheat, 20, 400, 13),
            new QuestCollect(1, "DT_1_014", "Corn-minator", "Destroy 60 Corns", FarmEvent.DestroyCorn, 60, 400, 25),

            new QuestCollect(1, "DT_1_015",
                "Corn and Wheat are for losers",
                "Destroy 30 Corn and 12 Wheat",
                new FarmEventGoal[] {
                    new FarmEventGoal(FarmEvent.DestroyCorn, 30),
                    new FarmEventGoal(FarmEvent.DestroyWheat, 12),
                },
                400,28),

            new QuestCollect(1, "DT_1_016", "Grass is bad", "Remove 30 grass tiles", FarmEvent.DestroyGrass, 30, 500, 19),

            #endregion tier 1

            #region tier 2

            new QuestCollect(2, "DT_2_013", "Frenzy-tastic!", "Get 5 Farm Frenzies", FarmEvent.FarmFrenzy, 5, 600, 6),
            new QuestCollect(2, "DT_2_014", "Frenzy-trick now", "Get 3 Farm Frenzy in one level", FarmEvent.FarmFrenzy, 3, 700, 25, new[] {FarmEvent.LevelQuit, FarmEvent.LevelFailed}, true),

            #endregion tier 2
            #endregion Type 2

            #region Type 3
            //TYPE 3 Complete Level
            #region Tier 3
            new QuestClearNewLevel(3, "DT_3_001", "Keep going!", "Clear a new level", FarmEvent.ClearLevelNew, 1, 800, 25),
            new QuestClearExistingLevel(3, "DT_3_002", "Stuck in the past", "Clear an existing level", FarmEvent.ClearLevelOld, 1, 1000, 25),
            #endregion Tier 3
            #endregion Type 3
        };
    }
}
