using System;
using System.Threading;
using System.IO;
using UnityEngine;

// MUST be use throughout the entire file, since it is base class that all file IO ops inherit from
public class ThreadedFileOperation
{
    bool isDone;
    public bool IsDone
    {
        get
        {
            return isDone;
        }
        set
        {
            isDone = value;
        }
    }

    //use this method as a Thread safe way to perform File IO.  
    //to reference this method use the following:
    //ThreadPool.QueueUserWorkItem(fileIO.Run, opData);
    public void Run(System.Object objData)
    {
        ThreadedFunction(objData);
        IsDone = true;
    }

    /// <summary>
    /// Subclasses override this with the actual file work.
    /// </summary>
    protected virtual void ThreadedFunction(object objData)
    {
	}
}
