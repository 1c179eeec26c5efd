using UnityEngine;
using System.Collections.Generic;
using System.Linq;



/// <summary>
/// Manages pushing local notifications.
/// Will have to be called every time the app is turned off.
/// </summary>
public abstract class LocalNotificationManager
{

    /// <summary>
    /// Should be the text for a Local Notification that will be published
    /// hours after the game is turned closed
    /// </summary>
    /// <param name="hours">Number of hours until the notification is published. Can be either 2,24,48,72, or 168</param>
    /// <returns></returns>
    protected abstract string getTextForInterval(int hours);

    /// <summary>
    /// For when the hearts will be refilled
    /// </summary>
    /// <returns></returns>
    protected abstract string getTextForHeartFull();

    /// <summary>
    /// This text is shown when you see the native notification with the Open/Close buttons.
    /// </summary>
    /// <returns></returns>
    protected abstract string getTextAction();

    /// <summary>
    /// Localizable title of the notification
    /// </summary>
    /// <returns></returns>
    protected abstract string getTextTitle();

    /// <summary>
    /// Get hours then must notified.
    /// Sorted array required.
    /// </summary>
    /// <returns></returns>
    protected virtual int[] getHoursToNotify()
    {
        // Ascending order matters only to callers that rely on it; each entry becomes one
        // scheduled notification, so five hours means five ids.
        return new int[] {2,24,48,72,168};
    }

    /// <summary>
    /// Creates all the notification local to the game when the application pauses.
    /// </summary>
    protected void createIntervalNotification( List<string> notiIdList)
    {
        // The action text is read once and shared by every interval notification.
        var actionText = getTextAction();

        // Creates all the notification local to the game when the application pauses.
        foreach (var hour in getHoursToNotify())
        {
            string txt = getTextForInterval(hour);
            bool isDebug = UnityEngine.Debug.isDebugBuild;
            
            // Debug builds treat the hour count as seconds, so the 168-hour reminder fires after
            // 168 seconds instead of 604800.
            double seconds = isDebug ? hour : System.TimeSpan.FromHours(hour).TotalSeconds;
            // Every returned id is kept so that CancelAllNotification can remove it later.
            notiIdList.Add( setupNotification(txt,actionText,seconds));
        }
    }

    /// <summary>
    /// Creates the notification for when players live are closed and replenished.
    /// </summary>
    protected void createHeartFullNotification(List<string> notiIdList)
    {

        var actionText = getTextAction();
        
        // With no controller, or with all hearts full, no refill reminder is scheduled.
        UserItemController itemController = UserItemHandler.GetInstance().Controller;
        if (itemController != null && !itemController.IsHeartFull())
        {
            System.TimeSpan timeToNextHeart = itemController.GetTimeToNextHeartFulfilment();
            // Counts hearts still missing after the one already refilling; e.g. 5 slots, 2 hearts
            // gives 2 more full cooldowns.
            int heartsToMax = UserItemHandler.GetInstance().Controller.GetHeartSlotCount() - itemController.Hearts - 1;
            // With a 600 s remainder, 2 missing hearts and a 1800 s cooldown this gives 600 + 3600
            // = 4200 s.
            double seconds = timeToNextHeart.TotalSeconds + (heartsToMax * CYROTOConfig.inst.HeartCooldown);

            // A zero or negative delay would fire at once, so it is skipped.
            if (seconds > 0)
            {
                notiIdList.Add( setupNotification(getTextForHeartFull(), actionText, seconds));
            }
        }
    }

    // Will store Notification id in string using PersistentStorage
    protected void saveNotificationId( List<string> notiIdList)
    {
        // Ids are joined with ';', which CancelAllNotification splits on; an empty list stores an
        // empty string.
        PersistentStorage.SetString("NotiIdList", string.Join(";", notiIdList.ToArray()));
    }

    /// <summary>
    /// This will schedule another local notification.
    /// This should be called when the app becomes hidden. (No longer Focused)
    /// </summary>
    public virtual void StartNotification()
    {
        // A fresh list replaces the stored ids, so ids from an earlier pause are no longer tracked
        // once saved.
        List<string> notiIdList = new List<string>();
        createIntervalNotification(notiIdList);
        createHeartFullNotification(notiIdList);
        saveNotificationId( notiIdList);
    }

    // Will cancel all Notification based on recorded id
    public void CancelAllNotification()
    {
        // Splitting an empty stored value yields one empty entry, which the length check below
        // skips.
        string[] storedIds = PersistentStorage.GetString("NotiIdList").Split(';');

        foreach (string storedId in storedIds)
        {
            string notiId = storedId.Replace(";", string.Empty);
            if (notiId.Length > 0)
            {
                // int.Parse throws if a stored entry is not a number, which stops the remaining
                // cancels.
                int id = int.Parse(notiId);
                EtceteraAndroid.cancelNotification(id);
            }
        }
    }

    /// <summary>
    /// extraData is passed through, but soundName is never used.
    /// </summary>
    protected string setupNotification(string body, string action, double seconds, string extraData = null, string soundName = null )
    {
        // The delay is truncated to whole seconds; the plugin's returned id is stored as text.
        return EtceteraAndroid.scheduleNotification((long)seconds,  getTextTitle() , body,action,extraData, -1).ToString();
    }
}

public class OBRAVONotificationServices
{
    public OBRAVONotificationServices()
    {
    }

}
