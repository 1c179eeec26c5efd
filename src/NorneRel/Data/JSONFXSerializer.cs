/*
 * Wraps JsonFx reading and writing with shared static settings: the "__type" hint on both sides,
 * so an object written with its type hint can be read back as that type, pretty printing, and
 * DateTime written as an ISO 8601 round-trip string. Each call builds a fresh reader or writer
 * over the given text, so calls share no state apart from the settings.
 */
using JsonFx.Json;

using System;
using System.Globalization;
using System.Text;

namespace NorneRel.Data
{
	public class JsonFXSerializer : IDataSerializer
	{
		internal class JsonSettings
		{
			public static readonly JsonWriterSettings writerSettings = new JsonWriterSettings() {
				TypeHintName = "__type",
				PrettyPrint = true,
				DateTimeSerializer = DateTimeWriter
			};
			
			public static readonly JsonReaderSettings readerSettings = new JsonReaderSettings() { TypeHintName = "__type" };
			
			/// <summary>
			/// Invariant culture keeps the text the same on every device; "o" keeps ticks and kind.
			/// </summary>
			static void DateTimeWriter(JsonWriter writer, DateTime data) {
				// ISO 8601 round-trip text, the same in every culture, keeping the ticks and the kind.
				writer.Write(data.ToString("o", CultureInfo.InvariantCulture));
			}
		}
		
		public JsonFXSerializer() {}

		public string Serialize(object data)
		{
			StringBuilder builder = new StringBuilder();
			
			JsonWriterSettings settings = JsonSettings.writerSettings;
			JsonWriter writer = new JsonWriter(builder, settings);
			writer.Write(data);

			return builder.ToString();
		}

		public object Deserialize(string dataString)
		{
			JsonReaderSettings settings = JsonSettings.readerSettings;
			JsonReader reader = new JsonReader(dataString, settings);
			
			// Returns whatever the reader builds from the text; ConvertToObject falls back to the
			// typed overload when the result is null or not of the wanted type.
			return reader.Deserialize();
		}

		public object Deserialize(string dataString, System.Type type)
		{
			JsonReaderSettings settings = JsonSettings.readerSettings;
			JsonReader reader = new JsonReader(dataString, settings);

			return reader.Deserialize(type);
		}
		
		public T Deserialize<T>(string dataString)
		{
			JsonReaderSettings settings = JsonSettings.readerSettings;
			JsonReader reader = new JsonReader(dataString, settings);
			
			return reader.Deserialize<T>();
		}
	}
}
