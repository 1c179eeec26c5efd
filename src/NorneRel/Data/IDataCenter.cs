using System;
using System.Collections.Generic;

namespace NorneRel.Data
{
    /// <summary>
    /// The player's data: registered modules, the key-value store they sync through, and the push
    /// and pull with the server. DataCenter is the implementation.
    /// </summary>
    public interface IDataCenter
    {
        /// <summary>
        /// Raised once per Initialize, after the first pull (true when it succeeded) or at once
        /// offline (false).
        /// </summary>
        event Action<bool> OnInitComplete;

        bool HasInitialized { get; }

        IDataCenterExtensionMethods Initialize();

        void Register(IDataModule module);

        void Save(IDataModule module);

        void Load(IDataModule module);

        IEnumerable<IDataModule> GetRegisteredModules();

        string GetValue(string key);

        /// <summary>
        /// -1 until a pull has succeeded.
        /// </summary>
        int GetRevision();

        void UpdateKV(IOperationRequest[] requests);

        void QueueForBatchPost(IOperationRequest[] requests);

        /// <summary>
        /// Merges the modules stored offline under another account id into this one's.
        /// </summary>
        void Transfer(string fromId);

        /// <summary>
        /// Debug builds only: unsets every key on the server.
        /// </summary>
        void Clear();
    }
}
