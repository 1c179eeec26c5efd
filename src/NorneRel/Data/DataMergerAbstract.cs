namespace NorneRel.Data
{
	/// <summary>
	/// Data merger abstract.
	/// 
	/// class derives from this class,
	/// bool Merge(data localData, data remoteData)
	/// { set each variables }
	/// </summary>
	public abstract class DataMergerAbstract<T> : IDataMerger<T> where T : new()
	{
		protected DataMergerAbstract() {}
		
		/// <summary>
		/// Local comes first and remote second; the default keeps remote unless it is null.
		/// </summary>
		public T Merge(T localData, T remoteData) {
			return ProcessMerge(localData, remoteData);
		}
		
		/// <summary>
		/// localValue<br/> shouldn't not be modified as the game continues to run and modify locally
		/// when data gets merged.<br/>
		/// 
		/// store and modify in remoteValue and pass to data module
		/// 
		/// </summary>
		/// <returns>The merged data.</returns>
		protected virtual T ProcessMerge(T localValue, T remoteValue) {
			// Remote null means no server data, so local is kept.
			if( remoteValue == null )
				return localValue;
			
			return remoteValue;
		}
	}
}
