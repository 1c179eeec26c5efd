// Stand-in for JsonFx 1.4's JsonFx.Json: the reader and writer settings src sets (type hint name,
// pretty printing, a custom DateTime writer) and the delegate type of that DateTime writer.
using System;

namespace JsonFx.Json
{
    public delegate void WriteDelegate<T>(JsonWriter writer, T value);

    public class JsonWriterSettings
    {
        /// <summary>When set, each non-dictionary object starts with this property naming its type.</summary>
        public string TypeHintName { get; set; }

        public bool PrettyPrint { get; set; }

        /// <summary>When set, writes every DateTime in place of the default ISO 8601 text.</summary>
        public WriteDelegate<DateTime> DateTimeSerializer { get; set; }
    }

    public class JsonReaderSettings
    {
        /// <summary>When set, an object holding this property is built as the type it names.</summary>
        public string TypeHintName { get; set; }

        /// <summary>Kept for callers; hinted types are always used when TypeHintName is set.</summary>
        public bool ForceTypeDetect { get; set; }
    }
}
