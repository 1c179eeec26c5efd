/*
 * Shows a marker when any of today's daily quests is claimable but unclaimed, and opens the daily
 * task popup when clicked. Refresh and the click handler both recompute that flag after refreshing
 * the quest system.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.swf;

public class DailyTaskButton : SwfScreen {
  /// <summary>
  /// Result of the last check, passed to the popup on click.
  /// </summary>
  bool notificationWasOn;

  public DailyTaskButton() {
  }

  protected override void Start() {
    base.Start();
  }

  public void Refresh() {
    updateNotificationStatus();
  }

  void updateNotificationStatus() {
    FarmCubes.getInstance().DailyQuestSystem.Refresh();

    // Stops at the first claimable unclaimed quest; an empty quest list leaves the marker hidden.
    foreach (IQuest q in FarmCubes.getInstance().DailyQuestSystem.GetTodaysQuests().AllQuests) {
      if (!q.HasBeenClaimed && q.IsClaimable) {
        notificationWasOn = true;
        GetMovieClip("notification01").visible = notificationWasOn;
        return;
      }
    }
    notificationWasOn = false;
    GetMovieClip("notification01").visible = notificationWasOn;
  }

  protected override void handleClick(string buttonName) {
    switch( buttonName ) {
    case "buttonInvisible01":
      // Refreshes the quests and recomputes the flag, since a quest may have changed since the
      // last Refresh call.
      updateNotificationStatus();

      FarmSoundManager.Instance.Play("FCSidePanelIn".GetHashCode());

      PopupManager.SpawnPopup(PopupType.DailyTaskPopup, notificationWasOn, null);
      break;
    }
  }
}
