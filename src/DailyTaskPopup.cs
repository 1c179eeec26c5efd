/*
 * InitPopup logs the opening with the bool passed as param, then fills the slots. A claim press
 * picks the quest from the button's number, claims it if it still can be, logs the claim and
 * redraws every slot, so updateTasks is the one place slot contents are set. Closing, by the back
 * key or the back button, plays the side-panel sound and runs the transitionOut exit.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Today's three farm tasks (param: whether the button showed its notification): name,
/// description, progress and reward of each, and a claim button on every finished, unclaimed one.
/// </summary>
public class DailyTaskPopup : SwfPopup
{
    private const int TASK_SLOTS = 3;

    protected override void InitPopup()
    {
        FarmCubeAnalytics.getInstance().OpenDailyFarmTask((bool)param);
        updateTasks();
    }

    public override void OnAndroidBack()
    {
        close();
    }

    protected override void handleClick(string buttonName)
    {
        if (buttonName.StartsWith("buttonClaim0"))
        {
            // The digits after the prefix give the one-based slot: "buttonClaim02" parses to 2 and
            // picks quest index 1, matching the button names updateTasks builds.
            IQuest quest = FarmCubes.getInstance().DailyQuestSystem.GetTodaysQuests()[int.Parse(buttonName.Substring("buttonClaim0".Length)) - 1];
            // Rechecked before claiming, so no quest is claimed twice.
            if (quest.IsClaimable && !quest.HasBeenClaimed)
            {
                FarmCubes.getInstance().DailyQuestSystem.ClaimQuest(quest);
                FarmCubeAnalytics.getInstance().DailyTaskAnalytics(quest.Id, quest.Tier, quest.Reward, FarmCubeAnalytics.DailyTaskAction.ClaimReward);
                updateTasks();
            }
        }
        else if (buttonName == "buttonBackAll01")
        {
            close();
        }
    }

    private void updateTasks()
    {
        List<QuestBase> quests = FarmCubes.getInstance().DailyQuestSystem.GetTodaysQuests().AllQuests;
        for (int i = 0; i < TASK_SLOTS; i++)
        {
            string slot = "task0" + (i + 1);
            GetMovieClip(slot).visible = i < quests.Count;
            if (i >= quests.Count)
            {
                continue;
            }

            IQuest quest = quests[i];
            SetTextField(slot + ".txtTaskName", quest.Name, null);
            SetTextField(slot + ".txtTaskDescription", quest.Description, null);
            // Progress is capped at the target, so 7 events on a target of 5 shows "5/5".
            SetTextField(slot + ".txtProgress", Math.Min(quest.CompletedEventsCount, quest.TargetEventsCount) + "/" + quest.TargetEventsCount, null);
            SetTextField(slot + ".txtReward", quest.Reward.ToString(), null);
            GetButton(slot + ".buttonClaim0" + (i + 1)).visible = quest.IsClaimable && !quest.HasBeenClaimed;
            GetMovieClip(slot).getChildByName("claimed01").visible = quest.HasBeenClaimed;
        }
    }

    private void close()
    {
        FarmSoundManager.Instance.Play(FCSoundEvent.FCSidePanelOut);
        closeSelf("transitionOut");
    }
}
