using UnityEngine;

/// <summary>
/// Small values kept on the device across runs and accounts (analytics flags, notification ids,
/// push token), in PlayerPrefs; every change is saved at once.
/// </summary>
public static class PersistentStorage
{
    public static bool Exists(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// Stores value only when key is absent; true when it did.
    /// </summary>
    public static bool SetStringIfNotExist(string key, string value)
    {
        if (Exists(key))
        {
            return false;
        }
        SetString(key, value);
        return true;
    }

    /// <summary>
    /// An empty string when key is absent.
    /// </summary>
    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 0 when key is absent.
    /// </summary>
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
