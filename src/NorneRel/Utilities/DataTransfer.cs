/*
 * Merges user data saved under an earlier identifier into every module the data center has
 * registered. TriggerTransfer must be called first to record the source identifier. Until then,
 * Transfer does nothing and returns false.
 */
using System.Collections.Generic;
using UnityEngine;
using NorneRel;
using NorneRel.Data;

namespace NorneRel.Utilities
{
	/// <summary>
	/// Use this class to transfer User Data from one identifier
	/// to another.
	/// </summary>
	public class DataTransfer
	{
		private IDataCenter dataCenter;

		private string fromId;

		public DataTransfer(IDataCenter dataCenter)
		{
			fromId = null;

			this.dataCenter = dataCenter;
		}

		public void TriggerTransfer(string fromId)
		{
			this.fromId = fromId;
		}

		/// <summary>
		/// The filter is tested bit by bit, so with both flags set each module gets the offline
		/// merge and then the online one. With no modules or no matching flag the result is false.
		/// </summary>
		public bool Transfer(SyncMode filter)
		{
			if(string.IsNullOrEmpty(fromId))
			{
				return false;
			}

			if(dataCenter == null)
			{
				Debug.LogError("DataTransfer | data center reference cannot be null.");

				return false;
			}

			bool hasTransfered = false;

			ILocalStorage fromStorage = new DataStorage(fromId);

			IEnumerable<IDataModule> dataModules = dataCenter.GetRegisteredModules();

			foreach(IDataModule dataModule in dataModules)
			{
				if((filter & SyncMode.OFFLINE) != 0)
				{
					// Reads the module's saved data at its own local path, but from storage opened
					// under the source identifier, and merges it with the module's current
					// serialized state.
					string fromData = fromStorage.LoadData(dataModule.GetLocalPath());

					string mergeData = dataModule.Serialize();

					dataModule.MergeTransfer(fromData, mergeData);

					hasTransfered = true;
				}

				if((filter & SyncMode.ONLINE) != 0)
				{
					dataModule.MergeTransfer();

					hasTransfered = true;
				}
			}

			return hasTransfered;
		}
	}
}
