namespace NorneRel.Data
{
    /**
     * INHERITANCE?
     * Property definition - All data stored under this
     */
    public class DataModelAbstract<T> : IDataModel
	{
        public DataModelAbstract() {}
		
		public T Data { get; set; }
		
		public virtual string Serialize()
		{
			// A null Data serializes as an empty string, which Deserialize turns back into
			// defaults.
			if (Data == null) {
				return string.Empty;
			}
			
			IDataSerializer serializer = DataSerializer.GetSerializer();
			return serializer.Serialize(Data);
		}
		
		public virtual void Deserialize(string dataString)
		{
			if( string.IsNullOrEmpty(dataString) ) {
				// Subclasses must override this method, or empty input throws.
				GenerateDefaultData();
			}
			else {
				IDataSerializer serializer = DataSerializer.GetSerializer();
				Data = serializer.Deserialize<T>(dataString);
			}
		}

		/**
         * used when data fetch returns false - no data found
         */
        public virtual void GenerateDefaultData()
		{
			throw new System.NotImplementedException();
		}
    }
}
