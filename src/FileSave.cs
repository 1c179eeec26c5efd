/*
 * Performs a queued save on a thread-pool thread, encrypting when a cipher key is given and
 * replacing any existing file.
 */
using System.IO;
using UnityEngine;

//threaded IO operation that saves a file to the file system
public class FileSave : ThreadedFileOperation
{
    protected override void ThreadedFunction(object objData)
    {
        FileOperationData opData = objData as FileOperationData;

        string encryptedData = opData.CipherKey.Length > 0 ? StringCipher.Encrypt(opData.Data, opData.CipherKey, opData.OptimizeCryptography) : opData.Data;
        FileInfo fileInfo = new FileInfo(opData.FullPath);
        // Creates the folder for a new file and deletes an existing one first.
        if (fileInfo.Exists == false)
            fileInfo.Directory.Create();
        else
            fileInfo.Delete();

        using (FileStream fs = new FileStream(opData.FullPath, FileMode.Create, FileAccess.Write, FileShare.Write, 4096, true))
        {
            using (StreamWriter streamWriter = new StreamWriter(fs))
            {
                // WriteLine adds a trailing newline, which the inline save in FileManager does
                // not.
                streamWriter.WriteLine(encryptedData);
            }
        }
    }
}
