namespace NorneRel.Data
{
    /// <summary>
    /// One unit of player data registered with the IDataCenter; DataModuleAbstract is the base of
    /// every module.
    /// </summary>
    public interface IDataModule
    {
        string GetID();

        /// <summary>
        /// File name of the module inside the account's DataStorage.
        /// </summary>
        string GetLocalPath();

        SyncMode GetSyncMode();

        void Save();

        void Load();

        void LoadFromFile();

        string Serialize();

        void Deserialize(string rawData);

        void GenerateDefaultData();

        /// <summary>
        /// Rebuilds the data from the data center's key-value store.
        /// </summary>
        void LoadFromKV();

        /// <summary>
        /// The set and unset operations that bring the key-value store to the current data.
        /// </summary>
        IOperationRequest[] GenerateOperations();

        /// <summary>
        /// Merges the current data with the data in the key-value store.
        /// </summary>
        void Merge();

        void MergeTransfer();

        void MergeTransfer(string localRawData, string remoteRawData);

        void OnLoadComplete(bool success);

        void OnSaveComplete(bool success);
    }
}
