// Stand-in for Prime31's Google Cloud Messaging plug-in for Android: GoogleCloudMessaging and the
// events of GoogleCloudMessagingManager. Google's servers are not reachable headless, so a
// registration is recorded (the sender ids asked for) and never succeeds.
using System;
using System.Collections.Generic;

public static class GoogleCloudMessaging
{
    /// <summary>The sender ids register was called with, in order.</summary>
    public static readonly List<string> RegisteredSenderIds = new List<string>();

    public static void register(string gcmSenderId)
    {
        RegisteredSenderIds.Add(gcmSenderId);
    }
}

public static class GoogleCloudMessagingManager
{
    public static event Action<string> registrationSucceededEvent;
}
