/*
 * First-in, first-out store of pending FileOperationData, drained one entry at a time by
 * FileManagerMono.Update.
 */
using System.Collections;
using System.Collections.Generic;

// Queue Object for storing FileOperations
public class FileOperationQueue
{
    List<FileOperationData> queue;

    public FileOperationQueue()
    {
        queue = new List<FileOperationData>();
    }

    public int Count
    {
        get
        {
            return queue.Count;
        }
    }

	public void Enqueue(FileOperationData operation)
    {
        queue.Add(operation);
    }
	
	/// <summary>
	/// Throws on an empty queue, so callers check Count first; removing index 0 shifts every
	/// remaining entry down.
	/// </summary>
	public FileOperationData Dequeue()
    {
        FileOperationData op = queue[0];
        queue.RemoveAt(0);
        return op;
    }
	
	public FileOperationData Peek()
    {
        return queue[0];
    }
	
	public void Clear()
    {
        queue.Clear();
    }

    /// <summary>
    /// After this the list is null, so Count and Enqueue can no longer be used.
    /// </summary>
    public void Destroy()
    {
        if (queue != null)
        {
            queue.Clear();
        }

        queue = null;
    }
}
