/*
 * Reads and writes game files: per-user saves under a platform-specific folder, read-only files
 * shipped with the app, and JSON built on those. A user save either runs inline or is queued as
 * FileOperationData on a lazily created FileManagerMono, which runs queued saves one at a time on
 * the thread pool. Bundled-file reads and both LoadJson overloads go through LoadAppFile, so JSON
 * names are passed without extension or platform prefix. In the web player the user folder comes
 * from the delegate stored by SetCallbacks, so that must be set first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;

using UnityEngine;

public class FileManager
{
    public delegate string GetAssetServerURLDelegate();
    public delegate string GetSocialUserIdDelegate();
    const int TIMEOUT = 60; //secons to wait for webrequests 

    static FileManagerMono fileManagerMono;
    static GetSocialUserIdDelegate getSocialUserIdDelegate;

	public FileManager()
	{}

    public static void SetCallbacks(GetSocialUserIdDelegate getSocialUserId)
    {
        getSocialUserIdDelegate = getSocialUserId;
    }

    /// <summary>
    /// Used only on iOS and in the editor; Android saves go straight into persistentDataPath.
    /// </summary>
    static string saveFolderName = "LorriRix";
    public static void SetDebugMode(bool debugMode)
    {
        FileManager.debugMode = debugMode;
    }

    public static void SetSaveGameFolderName(string name)
    {
        FileManager.saveFolderName = name;
    }   

	static Hashtable fileCache = new Hashtable();
	
    //Used by the Webplayer Simulator to emulate webplayer using local data file.
    public static string STREAMING_ASSETS_SERVER = string.Empty;


    static bool debugMode = false;
    /// <summary>
    /// Builds the folder prefix, ending in '/', that every user-file path is concatenated onto.
    /// Example: on iOS with the default name, save.dat resolves to
    /// persistentDataPath/LorriRix/save.dat. Other platforms get an empty prefix, so the bare file
    /// name is resolved against the working directory.
    /// </summary>
    static string getUserFilePath()
    {
        if (Application.platform == RuntimePlatform.Android)
            return Application.persistentDataPath + '/';    //Internal storage
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            return Application.persistentDataPath + '/' + saveFolderName + '/';
        else if (Application.isEditor)
            return Application.dataPath + "/../../Documents/" + saveFolderName + '/';
        else if (Application.isWebPlayer)
            return getSocialUserIdDelegate() + '/';
        else
            return string.Empty;
    }

    /// <summary>
    /// With threadedOperation the write happens later on a worker thread and onComplete travels in
    /// the queued data; the inline path never calls onComplete. An empty cipherKey stores the data
    /// as plain text.
    /// </summary>
    public static void SaveUserFile(string fileName, string data, bool threadedOperation = false, string cipherKey = "", Action<string> onComplete = null, bool optimizeCryptography = false)
	{
        if (threadedOperation == true)
        {
            ResolveMonoReference();

            //queue this file operation to the fileManagerMono so that file saves can be queued and are thread safe.
            fileManagerMono.QueueOperation(new FileOperationData(FileOperationData.OperationType.FileSave, fileName, getUserFilePath(), data, cipherKey, onComplete, optimizeCryptography));
        }
        else    //non-threaded implementation
        {
            string encryptedData = cipherKey.Length > 0 ? StringCipher.Encrypt(data, cipherKey, optimizeCryptography) : data;
            string fullPath = getUserFilePath() + fileName;
            FileInfo fileInfo = new FileInfo(fullPath);
            // A new file may lack its folder, so the directory is created; an existing file is
            // deleted so CreateText starts empty.
            if (fileInfo.Exists == false)
                fileInfo.Directory.Create();
            else
                fileInfo.Delete();
            // Unlike FileSave, this writes the data with no trailing newline.
            StreamWriter file = fileInfo.CreateText();
            file.Write(encryptedData);
            file.Close();
        }
	}

    public static void DeleteUserFile(string fileName)
    {
        string fullPath = getUserFilePath() + fileName;
        FileInfo fileInfo = new FileInfo(fullPath);
        if (fileInfo.Exists == true)
            fileInfo.Delete();
    }

	/// <summary>
	/// Returns the stored text as-is, still encrypted if it was saved with a key; a missing file
	/// gives an empty string.
	/// </summary>
	public static string LoadUserFile(string fileName)
	{
        string fullPath = getUserFilePath() + fileName;
        FileInfo fileInfo = new FileInfo(fullPath);
        if (fileInfo.Exists == true)
        {
            StreamReader file = File.OpenText(fullPath);
            if (file != null)
            {
                string data = file.ReadToEnd();
                file.Close();
                return data;
            }
        }

		return string.Empty;
    }

    /// <summary>
    /// Reads a file shipped with the app: on iOS from the Raw folder, on Android from inside the
    /// package via a jar URL, in the editor from StreamingAssets. Any other platform, or a missing
    /// or empty file, returns an empty string.
    /// </summary>
    public static string LoadAppFile(string fileName)
    {
        string fullPath = string.Empty;
        //Raw files located in Plugins folder for iOS
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            fullPath = Application.dataPath + "/Raw/" + fileName;
            if (File.Exists(fullPath) == true)
            {
                StreamReader file = File.OpenText(fullPath);
                if (file != null)
                {
                    string data = file.ReadToEnd();
                    file.Close();
                    return data;
                }
            }
        }
        //Use "Jar file" reference for Android since we cant pick a random file on the device.
        else if (Application.platform == RuntimePlatform.Android)
        {
            fullPath = "jar:file://" + Application.dataPath + "!/assets/" + fileName;
            WWW file = new WWW(fullPath);
            // Spins on the calling thread until the request finishes, so this call blocks until
            // the asset is read.
            while (file.isDone == false) { }
            if (string.IsNullOrEmpty(file.text) == false)
            {
                string data = file.text;
                System.GC.Collect();
                return data;
            }
        }
        else if (Application.isEditor)
        {
            fullPath = Application.streamingAssetsPath + '/' + fileName;
            if (File.Exists(fullPath) == true)
            {
                StreamReader file = File.OpenText(fullPath);
                if (file != null)
                {
                    string data = file.ReadToEnd();
                    file.Close();
                    return data;
                }
            }
        }
        return string.Empty;
    }



    //-----------------------------------
    // JSON functions
    //-----------------------------------

    public static void SaveJson(object jsonObject, string filename, bool includeTypeHint = false)
    {
        JsonWriterSettings settings = new JsonWriterSettings();
        settings.PrettyPrint = true;
        if (includeTypeHint == true)
            settings.TypeHintName = "__type";
        JsonWriter writer = new JsonWriter(Application.streamingAssetsPath + '/' + filename + ".json", settings);
        writer.Write(jsonObject);
        writer.TextWriter.Flush();
        writer.TextWriter.Close();
    }


    [System.Serializable]
    [JsonFx.Json.JsonName("AssetFiles")]
    public class AssetFileList
    {
        public Hashtable fileHash;
    }


    /// <summary>
    /// Returns null when the file is missing or empty; the root must be a JSON object or the cast
    /// throws.
    /// </summary>
    public static Dictionary<string, object> LoadJson(string filename)
    {
        //NOTE: We use the LoadAppFile() function to retrieve json files since they are referenced with no platform prefixes.
        string jsonString = FileManager.LoadAppFile(filename + ".json");
        if (string.IsNullOrEmpty(jsonString) == true)
            return null;

        jsonString = jsonString.Trim();

        JsonReaderSettings settings = new JsonReaderSettings();
        settings.TypeHintName = "__type";
        JsonReader reader = new JsonReader(jsonString, settings);

        return (Dictionary<string, object>)reader.Deserialize();
    }

    /// <summary>
    /// Same lookup as the untyped overload, but gives default(T) for a missing or empty file.
    /// </summary>
    public static T LoadJson<T>(string filename)
    {
        //NOTE: We use the LoadAppFile() function to retrieve json files since they are referenced with no platform prefixes.
        string jsonString = FileManager.LoadAppFile(filename + ".json");
        if (string.IsNullOrEmpty(jsonString) == true)
            return default(T);

        jsonString = jsonString.Trim();

        JsonReaderSettings settings = new JsonReaderSettings();
        settings.TypeHintName = "__type";
        JsonReader reader = new JsonReader(jsonString, settings);

        return reader.Deserialize<T>();
    }




    /// <summary>
    /// Coroutine that polls the request once per frame for up to TIMEOUT seconds. The callback runs
    /// once on every path: an empty string on a request error or timeout, otherwise the trimmed
    /// text. Errors are checked before the timeout, so a failed request is logged as an error.
    /// </summary>
    public static System.Collections.IEnumerator LoadWWWAsyncAppfile(string fileName, Action<string> callback)
    {
        WWW wwwData = new WWW(FileManager.STREAMING_ASSETS_SERVER + fileName);
        Debug.Log("Loading: " + wwwData.url);

        DateTime currLoadTime = DateTime.UtcNow;
        while (wwwData.isDone == false && DateTime.UtcNow.Subtract(currLoadTime).TotalSeconds < TIMEOUT)
        {
            yield return null; //wait and check again for a valid file   
        }

        //detect error loading file.
        if (string.IsNullOrEmpty(wwwData.error) == false)
        {
            Debug.LogError(wwwData.error);
            callback(string.Empty);
            yield break;
        }

        //detect timeout during webrequest
        if (wwwData.isDone == false)
        {
            Debug.Log(string.Format("Download timeout: {0}", fileName));
            callback(string.Empty);
            yield break;
        }

        callback(wwwData.text.Trim());
    }

    /// <summary>
    /// Creates the host object once; FileManagerMono's Awake keeps it alive across scene loads.
    /// </summary>
    static void ResolveMonoReference()
    {
        //create the FileManageMono if it doesnt already exist! 
        if (fileManagerMono == null)
        {
            GameObject fileManagerRef = new GameObject("FileManagerMono");
            fileManagerMono = fileManagerRef.AddComponent<FileManagerMono>();
        }
    }
}
