/*
 * Keeps the registered data modules, a flat key-value store mirroring the server data, and a queue
 * of pending operation requests, and syncs them with the server through the sync controller. Pull
 * writes the server snapshot and its revision into the store; Push sends every queued request with
 * the current revision. Each sets its lock flag, which blocks both until the matching completion
 * handler clears it, so only one server operation is in flight. Revision starts at -1 and is set
 * only by a successful pull or push; while it is -1, pushing, queueing and store updates are
 * refused. Initialize must run before the rest because it creates the batch processor, store and
 * transfer helper that Push, Transfer and the handlers use directly; WithSyncController is needed
 * before Save, Load, Push or Pull, then ProcessInit loads the modules and starts the first pull.
 */
using System;
using System.Collections.Generic;
using NorneRel.Utilities;
using NorneRel.Utilities.Mono;

namespace NorneRel.Data
{
	public class DataCenter : IDataCenter, IDataCenterExtensionMethods
	{
		/// <summary>
		/// Static, so shared by every instance; when true, a successful pull is not written to the
		/// store and a successful push takes the error branch, while the finish events still
		/// receive the controller's own success flag.
		/// </summary>
		public static bool simulateServerFail = false;
		
		// events
		public event Action<bool> OnPullFinishEvent;
		public event Action<bool> OnPushFinishEvent;
		/// <summary>
		/// Raised once per Initialize cycle, when HasInitialized first becomes true, with false in
		/// offline mode or the first pull's result.
		/// </summary>
		public event Action<bool> OnInitComplete;

		// instances
		Dictionary<string, IDataModule> modulePool;

		// data
		protected int revision = -1;
		/// <summary>
		/// Flat string pairs; modules read them back through GetValue with keys built as
		/// "moduleId-field".
		/// </summary>
		IKeyValueStorage kvCore;

		// sync
		ISyncController syncController;
		BatchProcessor<IOperationRequest> batchProcessor;
		MonoUtility engine;
        DataTransfer dataTransfer;
		
		/// <summary>
		/// Both flags are checked by Push and Pull, so a pending push also blocks a pull and the
		/// reverse.
		/// </summary>
		bool pushOperationsLocked = false;
		bool pullOperationsLocked = false;
		
		protected string accessToken;

		public DataCenter()
		{
			modulePool = new Dictionary<string, IDataModule>();
		}

		/// <summary>
		/// The old controller's handlers are detached before it is disposed so its late callbacks
		/// no longer reach this instance; value must not be null.
		/// </summary>
		public IDataCenterExtensionMethods WithSyncController(ISyncController value)
		{
			if( syncController != null ) {
				syncController.SyncedToServer -= HandleOnSyncToServerCompleted;
				syncController.SyncedFromServer -= HandleOnSyncFromServerCompleted;
				syncController.Dispose();
				syncController = null;
			}
			
			syncController = value;
			syncController.SetDataCenterReference(this);
			
			syncController.SyncedToServer += HandleOnSyncToServerCompleted;
			syncController.SyncedFromServer += HandleOnSyncFromServerCompleted;
			
			return this;
		}

		/// <summary>
		/// The new engine is kept only when AutoPushInterval is above zero; otherwise engine stays
		/// null, value is ignored, and no timed or focus-loss push happens.
		/// </summary>
		public IDataCenterExtensionMethods WithMonoEngine(MonoUtility value)
		{
			if ( engine != null )
			{
				engine.UnregisterCallback(Push);
				engine.OnApplicationFocusEvent -= HandleOnApplicationFocusEvent;
				engine = null;
			}
			
			int interval = ServicesConfig.inst.AutoPushInterval;
			if(interval > 0)
			{
				engine = value;
				engine.RegisterForRepeatedCallback(Push, interval);
				engine.OnApplicationFocusEvent += HandleOnApplicationFocusEvent;
			}
			
			return this;
		}

		void HandleOnApplicationFocusEvent (bool focusStatus)
		{
			// Losing focus pushes at once so queued operations are not left waiting for the next
			// timer tick.
			if( !focusStatus ) {
				Push();
			}
		}

		/// <summary>
		/// Push and Pull return without action until ProcessInit has set this to true.
		/// </summary>
		bool isOnline = false;
		public void ProcessInit(bool runOnlineInitProcess = true)
		{
			// Modules load their local data first, so they have state even before or without the
			// server pull.
			LoadAll();

			isOnline = runOnlineInitProcess;
			if (runOnlineInitProcess) {
				Pull();
			}
			else if (!HasInitialized) {
				HasInitialized = true;
				if (OnInitComplete != null) {
					OnInitComplete(false);
				}
			}
		}
		public bool HasInitialized { get; private set; }

		/// <summary>
		/// Replaces the batch processor and store and resets the revision and locks; registered
		/// modules, the sync controller and the engine are kept.
		/// </summary>
		public IDataCenterExtensionMethods Initialize()
		{
			// initialize sync engine
			if (batchProcessor != null) {
				batchProcessor.Dispose();
			}

			batchProcessor = new BatchProcessor<IOperationRequest>();

			// initialize data core
			if (kvCore != null) {
				kvCore.Dispose();
			}

			kvCore = new KeyValueStorage();

        // transfer
        dataTransfer = new DataTransfer(this);

			// flags
			revision = -1;
			HasInitialized = false;
			pullOperationsLocked = false;
			pushOperationsLocked = false;
			
			return this;
		}

		public void SetAccessToken(string accessToken) {
			this.accessToken = accessToken;
		}

		public void Dispose()
		{
			if (modulePool != null) {
				modulePool.Clear();
			}
			modulePool = null;

			if( batchProcessor != null ) {
				batchProcessor.Dispose();
			}
			batchProcessor = null;

			if (kvCore != null) {
				kvCore.Dispose();
			}
			kvCore = null;
			
			if( syncController != null ) {
				syncController.Dispose();
			}
			syncController = null;

			if ( engine != null ) {
				engine.UnregisterCallback(Push);
				engine.OnApplicationFocusEvent -= HandleOnApplicationFocusEvent;
				engine = null;
			}
		}

		public void Register(IDataModule module)
		{
			// Modules are keyed by GetID; a duplicate is ignored with a warning and the first
			// module stays registered.
			if (modulePool.ContainsKey(module.GetID())) {
				UnityEngine.Debug.LogWarning("DataCenter.Register | Duplicate module with key '" + module.GetID() + "' found.");
				return;
			}
			
			modulePool.Add(module.GetID(), module);
		}

		public IDataModule GetDataModule(string moduleID)
		{
			if( !modulePool.ContainsKey(moduleID) ) {
				UnityEngine.Debug.LogWarning("DataCenter.GetDataModule | Module with key '" + moduleID + "' not found.");
				return null;
			}

			return modulePool[moduleID];
		}

		public void Save(IDataModule module)
		{
			if( syncController == null ) {
				UnityEngine.Debug.LogError ("DataCenter.Save | SyncController can't be null.");
				// Without a controller the module is told at once that the save failed.
				module.OnSaveComplete(false);
				return;
			}

			syncController.MakeSaveRequest(module);
		}

		public void Load(IDataModule module)
		{
			if( syncController == null ) {
				UnityEngine.Debug.LogError ("DataCenter.Load | SyncController can't be null.");
				module.OnLoadComplete(false);
				return;
			}

			syncController.MakeLoadRequest(module);
		}
		
		public void SaveAll()
		{
			// Each module's Save routes back into Save above with itself as argument.
			foreach( IDataModule module in GetRegisteredModules() ) {
				module.Save();
			}
		}

		public void LoadAll()
		{
			foreach( IDataModule module in GetRegisteredModules() ) {
				module.Load();
			}
		}

		public void LoadFromFile()
		{
			foreach (IDataModule module in GetRegisteredModules()) {
				// Only modules synced both ways are reloaded; the push afterwards sends what they
				// queue.
				if (module.GetSyncMode() == SyncMode.BOTH) {
					module.LoadFromFile();
				}
			}
			
			// update key-value pair
			Push();
		}
		
		public void Push()
		{
			if( !isOnline ) {
				return;
			}
			
			// A locked push is skipped silently with no finish event, unlike Pull.
			if( pushOperationsLocked || pullOperationsLocked ) {
				return;
			}
			
			if( revision == -1 ) {
				UnityEngine.Debug.LogError("DataCenter.Push | Revision number is -1. This means initial Pull failed or was never called");
				// With no known revision the server would reject the batch, so a pull is started
				// instead.
				Pull();
				return;
			}
			
			if( syncController == null ) {
				UnityEngine.Debug.LogError("DataCenter.Push | SyncController can't be null.");
				return;
			}
			
			pushOperationsLocked = true;
			
			// Takes every queued request at once, as the count passed is the processor's total.
			IOperationRequest[] opRequests = batchProcessor.GetNextBatch(batchProcessor.TotalCount, true);
			
			if( opRequests.Length > 0 ) {
				string operationsBody = BuildOperationsData(opRequests);
				syncController.SyncToServer(operationsBody);
			}
			else {
				if( OnPushFinishEvent != null ) {
					OnPushFinishEvent(false);
				}
				
				pushOperationsLocked = false;
			}
		}

		public void Pull()
		{
			if( !isOnline ) {
				return;
			}
			
			// Pull reports the refusal through OnPullFinishEvent(false), so listeners are not left
			// waiting.
			if( pushOperationsLocked || pullOperationsLocked ) {
				UnityEngine.Debug.LogWarning("DataCenter.Pull | Server operations locked. Wait for the push or pull operation to finish.");
				
				if( OnPullFinishEvent != null ) {
					OnPullFinishEvent(false);
				}
				return;
			}
			
			if( syncController == null ) {
				UnityEngine.Debug.LogError("DataCenter.Pull | SyncController can't be null.");
				return;
			}
			
			// Released in HandleOnSyncFromServerCompleted.
			pullOperationsLocked = true;
			syncController.SyncFromServer();
		}

		#region Operations
		
		public void QueueForBatchPost(IOperationRequest[] requests)
		{
			if( batchProcessor == null ) {
				UnityEngine.Debug.LogError("DataCenter.QueueForBatchPost | BatchProcessor can't be null.");
				return;
			}
			
			// Requests are dropped, not held, until the first pull sets the revision.
			if( revision == -1 ) {
				UnityEngine.Debug.LogError("DataCenter.QueueForBatchPost| Revision number is -1. This means initial Pull failed or was never called");
				return;
			}
			
			batchProcessor.Add(requests);
		}
		
		public void UpdateKV(IOperationRequest[] requests)
		{
			if( kvCore == null ) {
				UnityEngine.Debug.LogError("DataCenter.UpdateKV | kvCore can't be null.");
				return;
			}
			
			if( revision == -1 ) {
				UnityEngine.Debug.LogError("DataCenter.UpdateKV | Revision number is -1. This means initial Pull failed or was never called");
				return;
			}
			
			if( requests != null && requests.Length > 0 ) {
				for( int i=0; i<requests.Length; i++ ) {
					IOperationRequest req = requests[i];
					
					string key = req.GetKey();
					string value = req.GetValue();
					
					// Set returns false only when the key is absent, so the pair is then added;
					// the result is an insert-or-overwrite for each request.
					if( !kvCore.Set(key, value) ) {
						kvCore.Add(key, value);
					}
				}
			}
		}

		public string GetValue(string key)
		{
			if( kvCore == null ) {
				UnityEngine.Debug.LogError("DataCenter.GetValue | kvCore can't be null.");
				return null;
			}
			
			// Absent keys give null, which ConvertToObject reads as a missing field.
			return kvCore.Get(key);
		}

		public int GetRevision()
		{
			return revision;
		}

		public int GetOperationCount()
		{
			return batchProcessor.TotalCount;
		}
		
		#endregion

		public IEnumerable<IDataModule> GetRegisteredModules()
		{
			return modulePool.Values;
		}
		
		#region Callback

		/// <summary>
		/// On success the store takes the server data and revision, the online transfer runs, then
		/// every module saves; on failure nothing changes and revision may stay -1. The first
		/// completion, success or not, marks initialization done; the lock is cleared last so
		/// listeners see it still set.
		/// </summary>
		void HandleOnSyncFromServerCompleted(ISyncRequest result)
		{
			if( result.Successful && !simulateServerFail ) {
				DataResponse dataResponse = DataResponse.Create(result.Result);
				
				SaveDataToDataCore(dataResponse);
            CheckTransferOnline();
				SaveAll();
			}
			
			if( OnPullFinishEvent != null ) {
				OnPullFinishEvent(result.Successful);
			}

			if (!HasInitialized) {
				HasInitialized = true;
				if (OnInitComplete != null) {
					OnInitComplete(result.Successful);
				}
			}
			
			pullOperationsLocked = false;
		}

		void HandleOnSyncToServerCompleted(ISyncRequest result)
		{
			DataResponse serverResponse = null;
			string rawData = result.Result;

			// An empty body on a successful push leaves serverResponse null, and its revision is
			// read below.
			if (!string.IsNullOrEmpty(rawData)) {
				serverResponse = DataResponse.Create(rawData);
			} else {
				UnityEngine.Debug.LogError ("Error on Push");
			}

			// On failure the response's error picks the recovery; on success the sent batch is
			// removed and the server's new revision kept for the next push.
			if( !result.Successful || simulateServerFail ) {
				if (serverResponse != null)
				{
				switch (serverResponse.error)
				{
					case ResponseError.StaleRevision:
						HandleStaleRevision(serverResponse);
						break;

					case ResponseError.InvalidOperation:
						HandleInvalidOperation(serverResponse);
						break;

					default:
						HandleDefaultError(serverResponse);
						break;
				}
				} else
				{
					UnityEngine.Debug.LogError ("Unable to handle error with push.");
				}
			}
			else {
				// remove the batch anyway
				batchProcessor.RemoveLastBatch();
				
				revision = serverResponse.revision;
			}
			
			if( OnPushFinishEvent != null ) {
				OnPushFinishEvent(result.Successful);
			}
			
			pushOperationsLocked = false;
		}

		/// <summary>
		/// Overwrites the store with the server data and revision, then lets each module merge its
		/// local state against it. The queued operations are dropped: each merged module queues
		/// anew what differs from the server data.
		/// </summary>
		void HandleStaleRevision(DataResponse serverResponse)
		{
			UnityEngine.Debug.LogError(string.Format("Error response on server push: {0}\nExpected Revision: {1}\nActual Revision: {2}",
			                                         serverResponse.error.ToString(),
			                                         serverResponse.revision,
			                                         revision));
			
			// Save to Kv and merge...
			SaveDataToDataCore(serverResponse);
			// Cleared after the store holds the server data and before MergeAll, so the operations
			// queued by the merged modules are kept.
			batchProcessor.RemoveAll();
			MergeAll();
			
			UnityEngine.Debug.Log("<color=green>Stale Revision conflict resolved.</color>");
		}
		
		void HandleInvalidOperation(DataResponse serverResponse)
		{
			// Each entry of the response's operation map is logged as key and message.
			foreach( KeyValuePair<string, string> currError in serverResponse.operation ) {
				UnityEngine.Debug.LogError(string.Format("Error for operation {0}:{1}", currError.Key, currError.Value));
			}
		}

		void HandleDefaultError(DataResponse serverResponse)
		{
			if( !string.IsNullOrEmpty(serverResponse.errorBody) ) {
				UnityEngine.Debug.LogError(serverResponse.errorBody);
			}
			else {
				UnityEngine.Debug.LogError("Error on Reponse: " + serverResponse.error.ToString());
			}
		}

		/// <summary>
		/// Pairs from the server overwrite or add to the store, and keys missing from the response
		/// stay; the revision is taken even when the data is empty.
		/// </summary>
		void SaveDataToDataCore(DataResponse serverResponse)
		{
			if( kvCore == null ) {
				UnityEngine.Debug.LogError("DataCenter.SaveDataToDataCore | kvCore can't be null");
				return;
			}
			
			// pass to Kv
			kvCore.Deserialize(serverResponse.data);
			revision = serverResponse.revision;
		}
		
		/// <summary>
		/// Two requests A and B at revision 5 give {"operations":[A,B],"revision":5}; a comma is
		/// written only before a following element.
		/// </summary>
		string BuildOperationsData(IOperationRequest[] opRequests)
		{
			string result = "{\"operations\":[";
			for(int i=0; i<opRequests.Length; i++)
			{
				result += opRequests[i].ToJSONObject().print(false) + (i + 1 < opRequests.Length ? "," : string.Empty);
			}
			
			// end of operations list
			result += "],\"revision\":" + revision + "}";
			
			// remove all the extra white spaces
			result = result.Trim();

			return result;
		}

		void MergeAll()
		{
			// Each module merges its data with the store's, saves the result, then is told loading
			// succeeded.
			foreach (KeyValuePair<string, IDataModule> pair in modulePool) {
				pair.Value.Merge();
				pair.Value.Save();
				pair.Value.OnLoadComplete(true);
			}
		}

		void CheckTransferOffline()
		{
			// Modules save only when the offline transfer reports it did something.
			if (dataTransfer.Transfer(SyncMode.OFFLINE)) {
				SaveAll();
			}
		}

		void CheckTransferOnline()
		{
			dataTransfer.Transfer(SyncMode.ONLINE);
		}

		#endregion

      public void Transfer(string fromId)
      {
      // Relies on the transfer helper created by Initialize.
      dataTransfer.TriggerTransfer(fromId);
      CheckTransferOffline();
      }
		
		#region Clear
		
		public void Clear()
		{
			// this is a hack
			if( !UnityEngine.Debug.isDebugBuild ) {
				UnityEngine.Debug.LogError("DataCenter | Clear() shouldn't be called in non-debug build");
				return;
			}
			
			// retrieve all keys in firebase
			// remove all keys from firebase = reset game
			List<IOperationRequest> requestList = new List<IOperationRequest>();
			// An unset request is built for every key in the store; anything already queued is
			// discarded so only the unsets are sent.
			IEnumerable<string> keys = kvCore.GetKeys();
			
			foreach( string key in keys ) {
				requestList.Add(new UnsetOperationRequest(key));
			}
			
			// queue for firebase
			batchProcessor.RemoveAll();
			batchProcessor.Add(requestList.ToArray());
			
			// push update
			Push();
		}
		
		#endregion
	}
}
