// Stand-in for Prime31's Etcetera plug-in for Android, its local-notification part: EtceteraAndroid
// and the events of EtceteraAndroidManager. Nothing is shown to a user headless; every scheduled
// notification is recorded in EtceteraAndroid.ScheduledNotifications until it is cancelled. A test
// may mark one as Launched (the app was opened from it); checkForNotifications then reports its
// extra data once, at once.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
    public class Notification
    {
        public int Id;
        public long SecondsFromNow;
        public string Title;
        public string Subtitle;
        public string TickerText;
        public string ExtraData;
        /// <summary>For tests only: set when the app is to be opened from this notification.</summary>
        public bool Launched;
    }

    /// <summary>The notifications scheduled and not cancelled, oldest first.</summary>
    public static readonly List<Notification> ScheduledNotifications = new List<Notification>();

    static int lastId;

    /// <summary>Returns the notification's id: requestCode, or a new one when it is -1.</summary>
    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode = -1)
    {
        int id = requestCode != -1 ? requestCode : ++lastId;
        ScheduledNotifications.Add(new Notification { Id = id, SecondsFromNow = secondsFromNow, Title = title, Subtitle = subtitle, TickerText = tickerText, ExtraData = extraData });
        return id;
    }

    public static void cancelNotification(int notificationId)
    {
        ScheduledNotifications.RemoveAll(n => n.Id == notificationId);
    }

    /// <summary>Reports each notification the app was launched from; it is then delivered and no
    /// longer scheduled.</summary>
    public static void checkForNotifications()
    {
        foreach (Notification notification in ScheduledNotifications.FindAll(n => n.Launched))
        {
            ScheduledNotifications.Remove(notification);
            EtceteraAndroidManager.notificationReceived(notification.ExtraData);
        }
    }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> notificationReceivedEvent;

    internal static void notificationReceived(string extraData)
    {
        if (notificationReceivedEvent != null) notificationReceivedEvent(extraData);
    }
}
