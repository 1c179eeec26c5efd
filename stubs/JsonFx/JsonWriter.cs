// Stand-in for JsonFx 1.4's JsonFx.Json.JsonWriter: writes any object as JSON text through
// Newtonsoft.Json's JsonTextWriter. Objects become their public fields and read/write properties
// (nulls included), enums their names, dictionaries objects, other enumerables arrays.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        private const int MaxDepth = 25;

        private readonly JsonWriterSettings settings;
        private readonly TextWriter textWriter;
        private readonly JsonTextWriter json;

        public JsonWriter(StringBuilder output, JsonWriterSettings settings)
            : this(new StringWriter(output, CultureInfo.InvariantCulture), settings)
        {
        }

        /// <summary>
        /// There is no Dispose in this stub, unlike JsonFx's JsonWriter, which is IDisposable. The
        /// file that File.CreateText opens stays open, and text reaches it only through the flush
        /// at the end of each Write.
        /// </summary>
        public JsonWriter(string outputFileName, JsonWriterSettings settings)
            : this(File.CreateText(outputFileName), settings)
        {
        }

        private JsonWriter(TextWriter output, JsonWriterSettings settings)
        {
            this.settings = settings ?? new JsonWriterSettings();
            textWriter = output;
            json = new JsonTextWriter(output);
            json.CloseOutput = false;
            if (this.settings.PrettyPrint)
            {
                json.Formatting = Formatting.Indented;
                json.IndentChar = '\t';
                json.Indentation = 1;
            }
        }

        public TextWriter TextWriter
        {
            get { return textWriter; }
        }

        public static string Serialize(object value)
        {
            StringBuilder output = new StringBuilder();
            new JsonWriter(output, new JsonWriterSettings()).Write(value);
            return output.ToString();
        }

        /// <summary>Writes the value; a DateTimeSerializer calls this with the text to write in place of the date.</summary>
        public void Write(object value)
        {
            WriteValue(value, 0);
            json.Flush();
        }

        private void WriteValue(object value, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new JsonSerializationException("The maximum depth of " + MaxDepth + " was exceeded. Check for cycles in the object graph.");
            }
            if (value is Enum)
            {
                json.WriteValue(value.ToString());
            }
            else if (value is DateTime)
            {
                WriteDate((DateTime)value);
            }
            else if (value == null || value is IConvertible)
            {
                json.WriteValue(value);
            }
            else if (value is IDictionary)
            {
                json.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    json.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(entry.Value, depth + 1);
                }
                json.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                json.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    WriteValue(item, depth + 1);
                }
                json.WriteEndArray();
            }
            else
            {
                WriteObject(value, value.GetType(), depth);
            }
        }

        private void WriteDate(DateTime value)
        {
            if (settings.DateTimeSerializer != null)
            {
                settings.DateTimeSerializer(this, value);
                return;
            }
            string text = (value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value).ToString("s", CultureInfo.InvariantCulture);
            json.WriteValue(value.Kind == DateTimeKind.Unspecified ? text : text + "Z");
        }

        private void WriteObject(object value, Type type, int depth)
        {
            json.WriteStartObject();
            if (!string.IsNullOrEmpty(settings.TypeHintName))
            {
                json.WritePropertyName(settings.TypeHintName);
                json.WriteValue(type.FullName + ", " + type.Assembly.GetName().Name);
            }
            foreach (JsonMember member in JsonMember.Of(type))
            {
                json.WritePropertyName(member.Name);
                WriteValue(member.GetValue(value), depth + 1);
            }
            json.WriteEndObject();
        }
    }
}
