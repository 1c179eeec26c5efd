using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;

namespace NorneRel.Social
{
    /// <summary>
    /// Disk cache of profile pictures as PNG files in the persistent data folder. A picture is
    /// stale after CYROTOConfig.FacebookProfilePicUpdateInterval hours.
    /// </summary>
    public static class UserProfilePicManager
    {
        private static string GetPath(string key)
        {
            return Path.Combine(Application.persistentDataPath, "ProfilePictures", key);
        }

        /// <summary>
        /// Writes on the thread pool when CYROTOConfig.ThreadedFBPictureSave is set.
        /// </summary>
        public static IEnumerator SavePicture(string key, Texture2D texture)
        {
            string path = GetPath(key);
            byte[] png = texture.EncodeToPNG();
            if (CYROTOConfig.inst.ThreadedFBPictureSave)
            {
                ThreadPool.QueueUserWorkItem(state => Write(path, png));
            }
            else
            {
                Write(path, png);
            }
            yield break;
        }

        /// <summary>
        /// Null when no picture is stored under key.
        /// </summary>
        public static Texture LoadPicture(string key)
        {
            string path = GetPath(key);
            if (!File.Exists(path))
            {
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }

        public static bool IsFBImageNeededUpdate(string key)
        {
            string path = GetPath(key);
            return !File.Exists(path) || (DateTime.UtcNow - File.GetLastWriteTimeUtc(path)).TotalHours >= CYROTOConfig.inst.FacebookProfilePicUpdateInterval;
        }

        private static void Write(string path, byte[] png)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, png);
            }
            catch (Exception e)
            {
                Debug.LogWarning("UserProfilePicManager | could not save '" + path + "': " + e.Message);
            }
        }
    }
}
