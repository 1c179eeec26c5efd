using System;

namespace NorneRel.Data
{
	/// <summary>
	/// Data module abstract.
	///
	/// class inherits from this class
	/// override
	/// - OnGenerateDefaultData
	/// - OnLoadComplete
	/// - OnSaveComplete
	/// 
	/// override if it's data module - models - like socialsync
	/// - OnWaitForDependency
	/// 
	/// NOTE: connection callback & local callback are separated ?
	///
	/// </summary>
	public class DataModuleAbstract<T> : IDataModule where T : new()
	{
		/// <summary>
		/// Get the local path.
		/// </summary>
		/// <returns>The local path.</returns>
		public virtual string GetLocalPath() {
			return GetID() + ".json";
		}

		/// <summary>
		/// Gets the sync mode.
		/// </summary>
		/// <returns>The sync mode.</returns>
		public virtual SyncMode GetSyncMode() {
			return syncMode;
		}

		/// <summary>
		/// Gets the key.
		/// DERIVE OVERRIDE
		/// </summary>
		/// <returns>The key.</returns>
		public virtual string GetID() {
			// Called from the constructor, so an override must not depend on fields set by the
			// derived constructor.
			throw new NotImplementedException ("You might be missing a GetID() override");
		}

        // member vars
		IDataCenter dataCenter;

        protected DataModelAbstract<T> dataModel;
        protected IDataMerger<T> dataMerger;
        protected IDataMerger<T> transferMerger;
        
        // flag
        protected SyncMode syncMode;

        DataOperations<T> operations;
		protected ConvertToObject<T> convertToObject;

		/// <summary>
		/// Generates the operations.
		/// </summary>
		/// <returns>The operations.</returns>
		public IOperationRequest[] GenerateOperations() {
			return operations.GenerateOperations(Data);
		}

        // constructor
        public DataModuleAbstract(IDataCenter dataCenter,
                                  DataModelAbstract<T> dataModel,
                                  IDataMerger<T> dataMerger,
                                  SyncMode syncmode,
                                  IDataMerger<T> transferMerger = null)
        {
            this.dataCenter = dataCenter;
            this.dataModel = dataModel;
            // Without a merger, DefaultMerger is used; the transfer merger falls back to the
            // normal one.
            this.dataMerger = dataMerger == null ? new DefaultMerger<T>() : dataMerger;
            this.transferMerger = transferMerger == null ? this.dataMerger : transferMerger;
			
			syncMode = syncmode;

			convertToObject = new ConvertToObject<T>(GetID());
			operations = new DataOperations<T>(dataCenter, GetID());

			dataCenter.Register (this);
			dataCenter.OnInitComplete += HandleDataCenterOnInitComplete;
			
			// Registers the module and loads it during construction, before any derived
			// constructor body has run.
			Load();
		}
		
		public T Data { 
			get { return dataModel.Data; }
			set { dataModel.Data = value; }
		}

		public void Save()
		{
			dataCenter.Save (this);
		}

		public void Load()
		{
			dataCenter.Load (this);
		}

		/// <summary>
		/// load data from KV store - offline???
		/// </summary>
		public void LoadFromKV()
		{
			// convert data from KV store retrieved data
			T localData = convertToObject.Convert(dataCenter.GetValue);

 			// Null means no key under this module's ID was in the store.
 			if (localData == null)
            {
				GenerateDefaultData();
			} else
			{
				Data = localData;
			}
		}
		
		public void LoadFromFile()
		{
			if( syncMode == SyncMode.BOTH ) {
				// no online save
				syncMode = SyncMode.OFFLINE;
				Load();
				syncMode = SyncMode.BOTH;
				Save();
			}
		}
        
        /*
         * serialize & stuff
         */
        public void Deserialize(string rawData) {
            dataModel.Deserialize(rawData);
        }

        public string Serialize() {
            return dataModel.Serialize();
        }
        
		/**
         * used when data fetch returns false - no data found
         */
        public void GenerateDefaultData() {
            dataModel.GenerateDefaultData();
        }

        /**
         * local data is converted from data center = KV DATA
         */
        public void Merge()
		{
            T localData = convertToObject.Convert(dataCenter.GetValue);
			// Local is the in-memory model and remote is the data rebuilt from the store, which
			// holds the server data.
			T resultData = dataMerger.Merge(dataModel.Data, localData);
			
			// Clean data
			if( resultData == null ) {
				dataModel.GenerateDefaultData();	
			}
			else {
				dataModel.Data = resultData;
			}
		}

        public void MergeTransfer(string localRawData, string remoteRawData)
        {
            // Reuses the model to parse both strings, so Data is overwritten right after and then
            // replaced by the merge result.
            dataModel.Deserialize(localRawData);
            T localData = dataModel.Data;

            dataModel.Deserialize(remoteRawData);
            T remoteData = dataModel.Data;

            Data = transferMerger.Merge(localData, remoteData);
            OnLoadComplete(true);
        }

		/// <summary>
		/// AFTER DATA CENTER HAS TRANSFERRED
		/// </summary>
		public void MergeTransfer()
		{
			// Offline-only modules have no server data to merge.
			if( GetSyncMode() == SyncMode.OFFLINE ) {
				return;
			}

			// convert key-value pairs back to object
			T localData = convertToObject.Convert(dataCenter.GetValue);
			
	        T resultData = transferMerger.Merge(dataModel.Data, localData);
			
			// Clean data
			if( resultData == null ) {
				dataModel.GenerateDefaultData();	
			}
			else {
				dataModel.Data = resultData;
			}

			OnLoadComplete(true);

			OnMergeComplete();
		}

        /*
         * callback methods
         */
		
		/**
         * called after data is locally saved
         */
		public virtual void OnSaveComplete(bool success) {}
		
		/**
         * called after data is locally loaded
         */
		public virtual void OnLoadComplete(bool success) {}
		
		/**
		 * only called when new data is downloaded and merged
         */
		public virtual void OnMergeComplete() {}

		public virtual void HandleDataCenterOnInitComplete(bool success) {}
	}
}
