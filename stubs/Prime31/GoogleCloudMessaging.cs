// Stand-in for Prime31's Google Cloud Messaging plug-in for Android: GoogleCloudMessaging and the
// events of GoogleCloudMessagingManager. Google's servers are not reachable headless: a registration
// succeeds at once with a registration id made from the sender id and this device's id.
using System;
using UnityEngine;

public static class GoogleCloudMessaging
{
    public static void register(string gcmSenderId)
    {
        GoogleCloudMessagingManager.RegistrationSucceeded(gcmSenderId + ":" + SystemInfo.deviceUniqueIdentifier);
    }
}

public static class GoogleCloudMessagingManager
{
    public static event Action<string> registrationSucceededEvent;

    internal static void RegistrationSucceeded(string registrationId)
    {
        if (registrationSucceededEvent != null) registrationSucceededEvent(registrationId);
    }
}
