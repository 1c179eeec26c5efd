/*
 * Reads and writes a user's data as text files in one folder through FileManager, using JSON for
 * typed data. LoadUserData and SaveUserData<T> share one file-name rule: with no key, the file is
 * named after the type, so data saved without a key loads back without one. SaveUserData(string,
 * string) and LoadData work on raw text in the same folder.
 */
using System;
using System.Text;
using JsonFx.Json;
using UnityEngine;

namespace NorneRel
{
    /// <summary>
    /// ILocalStorage over FileManager's user files, all inside one folder (e.g. "Shared"). Data is
    /// written as JSON with "__type" hints, so lists of base types keep their subclasses.
    /// </summary>
    public class LocalStorage : ILocalStorage
    {
        private const string TYPE_HINT_NAME = "__type";

        private string folderName;

        public LocalStorage(string folderName)
        {
            this.folderName = folderName;
        }

        public T LoadUserData<T>(string key, bool useTypeHints = false) where T : IUserData, new()
        {
            // An empty or missing file skips parsing and goes straight to default data.
            string text = LoadData(GetFileName<T>(key));
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    JsonReaderSettings settings = new JsonReaderSettings();
                    if (useTypeHints)
                    {
                        settings.TypeHintName = TYPE_HINT_NAME;
                    }
                    T stored = new JsonReader(text, settings).Deserialize<T>();
                    // A null result falls through to fresh default data, as a parse error does, so
                    // callers never receive null from here.
                    if (stored != null)
                    {
                        return stored;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("LocalStorage.LoadUserData | '" + GetFileName<T>(key) + "' could not be read: " + e.Message);
                }
            }

            T data = new T();
            data.GenerateDefaultData();
            return data;
        }

        public bool SaveUserData<T>(T data, string key = "") where T : IUserData
        {
            StringBuilder builder = new StringBuilder();
            // Writing always adds type hints, whether or not later reads will ask for them.
            new JsonWriter(builder, new JsonWriterSettings { TypeHintName = TYPE_HINT_NAME }).Write(data);
            return SaveUserData(builder.ToString(), GetFileName<T>(key));
        }

        public bool SaveUserData(string data, string fileName)
        {
            try
            {
                // The threaded flag comes from config. Any exception here is logged and returned
                // as false, not rethrown.
                FileManager.SaveUserFile(GetPath(fileName), data, CYROTOConfig.inst.ThreadedSaveUserFileOperation);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("LocalStorage.SaveUserData | '" + GetPath(fileName) + "' could not be written: " + e.Message);
                return false;
            }
        }

        public string LoadData(string fileName)
        {
            return FileManager.LoadUserFile(GetPath(fileName));
        }

        private string GetPath(string fileName)
        {
            return folderName + "/" + fileName;
        }

        private static string GetFileName<T>(string key)
        {
            // Example: an empty key for a type named Profile gives "Profile", so the path is
            // folderName + "/Profile".
            return string.IsNullOrEmpty(key) ? typeof(T).Name : key;
        }
    }
}
