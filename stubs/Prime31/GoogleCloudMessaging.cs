// Stand-in for Prime31's Google Cloud Messaging plug-in for Android: GoogleCloudMessaging and the
// events of GoogleCloudMessagingManager. Google's servers are not reachable headless, so a
// registration is recorded (the sender ids asked for) and succeeds only when a test's own call
// says so.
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

    /// <summary>For tests only: Google answers a registration with this id. Nothing in the program
    /// calls it.</summary>
    public static void TestRegistrationSucceeded(string registrationId)
    {
        if (registrationSucceededEvent != null) registrationSucceededEvent(registrationId);
    }
}
