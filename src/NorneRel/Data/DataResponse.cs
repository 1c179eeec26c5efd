using JsonFx.Json;
using System;
using System.Collections.Generic;

namespace NorneRel.Data
{
	/// <summary>
	/// error is string - set by the server.
	/// </summary>
	public class DataResponse
	{
		public DataResponse() {}
		
		public ResponseError error { get; set; }
		public string errorBody { get; set; }
		
		public string id { get; set; }
		public string game { get; set; }
		
		public Dictionary<string, string> data { get; set; }
		
		public int revision { get; set; }
		/// <summary>
		/// For revision restriction, operation must contain key 'revision-where'.
		/// </summary>
		public Dictionary<string, string> operation { get; set; }

		/// <summary>
		/// NOTE: For this to work, error must be lower case.
		/// </summary>
		/// <param name="rawString">Raw string.</param>
		public static DataResponse Create(string rawString) {
			try {
				// Error names in the response must be lower case for the enum to parse. Any parse
				// failure becomes UnknownError with the raw text kept.
				return JsonReader.Deserialize<DataResponse>(rawString);
			} catch( Exception ) {
				return new DataResponse() {
					error = ResponseError.UnknownError,
					errorBody = rawString
				};
			}
		}
	}
}
