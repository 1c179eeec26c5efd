using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

//This class handles the file saving functionality since it is a singleton, we can tell it to save files without
//having to worry about destroying the threads if a new GameObject creates them. 
public class FileManagerMono : MonoBehaviour
{
    /// <summary>
    /// Only one operation runs at a time; set when one starts, cleared in Update once it reports
    /// done.
    /// </summary>
    bool operationLocked;
    IDictionary<FileOperationData.OperationType, System.Type> operationPool;
    IDictionary<FileOperationData.OperationType, ThreadedFileOperation> threadPool;
    ThreadedFileOperation threadedOperation;

    FileOperationQueue queuedOperations;

    void Awake()
    {
        // Kept across scene loads so queued saves are not lost on scene change.
        DontDestroyOnLoad(gameObject);
        operationLocked = false;
        queuedOperations = new FileOperationQueue();

        threadPool = new Dictionary<FileOperationData.OperationType, ThreadedFileOperation>();

        operationPool = new Dictionary<FileOperationData.OperationType, System.Type>();

        // Add all operation types here
        operationPool.Add(FileOperationData.OperationType.FileSave, System.Type.GetType("FileSave"));

    }

    void OnDestroy()
    {
        if (operationPool != null)
        {
            operationPool.Clear();
        }

        if (queuedOperations != null)
        {
            queuedOperations.Destroy();
        }

        threadedOperation = null;
        operationPool = null;
        queuedOperations = null;
    }

    void Update()
    {
        //if we have pending operations, and we are not currently trying to save a file
        if (queuedOperations.Count > 0 && operationLocked == false)
        {
            operationLocked = true;
            //do the first operation in the queue   
            FileOperationData currOpData = queuedOperations.Dequeue();

            threadedOperation = GetOperation(currOpData.FileOpType);
            threadedOperation.IsDone = false;


            // Use a thread pool since there are multiple requests being made
            ThreadPool.QueueUserWorkItem(new WaitCallback (threadedOperation.Run), currOpData);
        }
        else if (operationLocked == true && threadedOperation != null && threadedOperation.IsDone == true)
        {
            operationLocked = false;
        }
        
    }

    //queues a file operation to be done in another thread at a later time.
    public void QueueOperation(FileOperationData newOperationData)
    {
        queuedOperations.Enqueue(newOperationData);
    }

    /// <summary>
    /// One instance per type is created and reused for every later operation of that type.
    /// </summary>
    ThreadedFileOperation GetOperation(FileOperationData.OperationType opType)
    {
        // If a thread pool doesn't exist for this operation type, make one
        if (!threadPool.ContainsKey(opType))
        {
            ThreadedFileOperation opInstance = (ThreadedFileOperation)System.Activator.CreateInstance(operationPool[opType]);

            threadPool.Add(opType, opInstance);
        }

        // return opperation object of the specified type
        return threadPool[opType];
    }
}
