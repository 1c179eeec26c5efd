/*
 * Carries the arguments of one queued file operation from FileManager.SaveUserFile to the worker
 * that performs it. Values are fixed in the constructor and exposed read-only, so the worker
 * thread reads a snapshot the caller cannot change.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

//a class that has fields required by threaded FileOperations
public class FileOperationData
{
    Action<string> onComplete;    //optional call back for when the operation is complete

    /// <summary>
    /// Only FileSave is mapped to a handler in FileManagerMono's operation pool.
    /// </summary>
    public enum OperationType
    {
        FileSave,
        FileDelete,
        FileLoad
    }

    OperationType fileOperationType;
    string data;                //contends of the file
    string fileName;            //name of the file.

    //full path including filename.  i.e: UserDataFolder/Myfolder/myfile.dat 
    string filePath;
    /// <summary>
    /// Built once by plain concatenation, so filePath must already end with a separator;
    /// getUserFilePath supplies one, so folder/ plus save.dat gives folder/save.dat.
    /// </summary>
    string fullPath;

    string cipherKey;

    public FileOperationData(OperationType type, string fileName, string filePath, string data = "", string cipherKey = "", Action<string> onComplete = null, bool optimizeCryptography = false)
    {
        fileOperationType = type;
        this.fileName = fileName;
        this.data = data;
        this.filePath = filePath;
        fullPath = this.filePath + fileName;
        this.onComplete = onComplete;

        this.cipherKey = cipherKey;
        OptimizeCryptography = optimizeCryptography;
    }


    public Action<string> OnComplete { get { return onComplete; } }
    public OperationType FileOpType { get { return fileOperationType; } }

    public string Data
    {
        get
        {
            return data;
        }
    }

    public string FileName
    {
        get
        {
            return fileName;
        }
    }

    public string FilePath
    {
        get
        {
            return filePath;
        }
    }

    public string FullPath
    {
        get
        {
            return fullPath;
        }
    }

    public string CipherKey
    {
        get
        {
            return cipherKey;
        }
    }

    /// <summary>
    /// Passed on to StringCipher.Encrypt by FileSave.
    /// </summary>
    public bool OptimizeCryptography { get; private set; }    
}
