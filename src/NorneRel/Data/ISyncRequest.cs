using System;

namespace NorneRel.Data
{
    /// <summary>
    /// This is an interface definition of an SyncRequest object to be used in the Sync process to handle each request of the
    /// sync process. A sync request is literally a presentation of the actual request sent & received from the server. Every
    /// time a request is sent, the request becomes part of the entire sync process.
    /// 
    /// Note: Replacing a reference of an implemented SyncRequest object (in line with this interface) with the actual name of the
    /// SyncRequest implemented object was intentionally done to simplify things wherefore implementing a full blown SyncRequest
    /// object is more than what is needed.
    /// </summary>
    public interface ISyncRequest
    {
        /// <summary>
        /// This returns a reference to a boolean indicating whether the sync process has complete.
        /// </summary>
        bool Successful { get; }

        /// <summary>
        /// This returns a reference to the string response of the sync process once the process has finish.
        /// </summary>
        string Result { get; }

        /// <summary>
        /// The module id this sync request was made for.
        /// </summary>
        string ModuleID { get; }

        /// <summary>
        /// This is a reference to the sync complete action handler that will notify any objects subscribed
        /// with the subscribers instance to know when the sync request has complete. This is important for the
        /// TimeWaster to know when the reply has complete to make a decision on what to do with the new data.
        /// </summary>
        Action<ISyncRequest> OnComplete { get; }

        /// <summary>
        /// Sends the sync request to the backend.
        /// </summary>
        void Sync();
    }
}
