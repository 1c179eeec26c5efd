using System;

namespace NorneRel.Data
{
    /// <summary>
    /// Defines the interface and functionality required of a sync manager with a receipt system.
    /// </summary>
    public interface ISyncController
    {
        /// <summary>
        /// This event is raised to notify Time Waster has finish the requested post local data & updated the new obtained revision.
        /// </summary>
        event Action<ISyncRequest> SyncedToServer;

        /// <summary>
        /// This event is raised to notify Time Waster has finish the requested get remote data & process the newly sent data.
        /// This also includes the when remote data will merge with local data.
        /// </summary>
        event Action<ISyncRequest> SyncedFromServer;

        /// <summary>
        /// Defines how the SyncController handles the save request of a module.
        /// </summary>
        /// <param name="module">
        /// The module instance to execute the request. Generic instances are also allowed so long
        /// as it is not null.
        /// </param>
        void MakeSaveRequest(IDataModule module);

        /// <summary>
        /// Defines how the SyncController handles the load request of a module.
        /// </summary>
        /// <param name="module">
        /// The module instance to execute the request. Generic instances are also allowed so long
        /// as it is not null.
        /// </param>
        void MakeLoadRequest(IDataModule module);

        /// <summary>
        /// Synchronizes remote data to the current local data.
        /// </summary>
        void SyncFromServer();

        /// <summary>
        /// Synchronizes local data to remote data.
        /// </summary>
        /// <param name="operations">The operations to synchronized to the server.</param>
        void SyncToServer(string operations);

        /// <summary>
        /// Disposes any data allocation & cleans up the SyncController object.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Sets the IDataCenter service this SyncController is going to send an operation notification to when
        /// needed.
        /// </summary>
        /// <param name="dataCenter">
        /// The IDataCenter instance to hold reference of for future notifications.
        /// </param>
        void SetDataCenterReference(IDataCenter dataCenter);
    }
}
