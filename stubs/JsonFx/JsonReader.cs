// Stand-in for JsonFx 1.4's JsonFx.Json.JsonReader: parses JSON text with Newtonsoft.Json and builds
// either untyped values (Dictionary<string,object>, object[], long, double, bool, string, null) or
// instances of a requested type, honouring [JsonName]/[JsonIgnore] and the type hint property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public class JsonReader
    {
        private readonly string input;
        private readonly JsonReaderSettings settings;

        public JsonReader(string input, JsonReaderSettings settings)
        {
            this.input = input;
            this.settings = settings ?? new JsonReaderSettings();
        }

        /// <summary>Empty, blank or null text gives default(T).</summary>
        public static T Deserialize<T>(string value)
        {
            return new JsonReader(value, new JsonReaderSettings()).Deserialize<T>();
        }

        public T Deserialize<T>()
        {
            object result = Deserialize(typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public object Deserialize()
        {
            return Deserialize(null);
        }

        public object Deserialize(Type type)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return null;
            }
            using (JsonTextReader text = new JsonTextReader(new StringReader(input)))
            {
                text.DateParseHandling = DateParseHandling.None;
                return Read(JToken.ReadFrom(text), type);
            }
        }

        /// <summary>Builds the token as the given type; a null type reads untyped.</summary>
        private object Read(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            type = type == null || type == typeof(object) ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (token is JObject)
            {
                return ReadObject((JObject)token, type);
            }
            if (token is JArray)
            {
                return ReadArray((JArray)token, type);
            }
            object value = ((JValue)token).Value;
            if (type == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, Convert.ToInt64(value));
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(Convert.ToString(value), CultureInfo.CurrentCulture, DateTimeStyles.RoundtripKind);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private object ReadObject(JObject token, Type type)
        {
            JValue hint = string.IsNullOrEmpty(settings.TypeHintName) ? null : token[settings.TypeHintName] as JValue;
            Type hinted = hint != null && hint.Value is string ? Type.GetType((string)hint.Value, false) : null;
            if (hinted != null && (type == null || type.IsAssignableFrom(hinted)))
            {
                type = hinted;
            }
            Type dictionary = type == null ? null : GetGenericInterface(type, typeof(IDictionary<,>));
            if (type == null || dictionary != null || typeof(IDictionary).IsAssignableFrom(type))
            {
                Type[] arguments = dictionary != null ? dictionary.GetGenericArguments() : new Type[] { typeof(string), typeof(object) };
                IDictionary result = (IDictionary)Activator.CreateInstance(type == null || type.IsInterface
                    ? typeof(Dictionary<,>).MakeGenericType(arguments) : type);
                foreach (JProperty property in token.Properties())
                {
                    result[Read(new JValue(property.Name), arguments[0])] = Read(property.Value, arguments[1]);
                }
                return result;
            }
            object instance = Activator.CreateInstance(type, true);
            foreach (JProperty property in token.Properties())
            {
                JsonMember member = JsonMember.Find(type, property.Name);
                if (member != null)
                {
                    member.SetValue(instance, Read(property.Value, member.Type));
                }
            }
            return instance;
        }

        /// <summary>Arrays (also for interface targets, which T[] implements) or a created list.</summary>
        private object ReadArray(JArray token, Type type)
        {
            Type enumerable = type == null ? null : GetGenericInterface(type, typeof(IEnumerable<>));
            Type itemType = enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);
            if (type == null || type.IsArray || type.IsInterface)
            {
                Array array = Array.CreateInstance(itemType, token.Count);
                for (int i = 0; i < token.Count; i++)
                {
                    array.SetValue(Read(token[i], itemType), i);
                }
                return array;
            }
            IList list = (IList)Activator.CreateInstance(type);
            foreach (JToken item in token)
            {
                list.Add(Read(item, itemType));
            }
            return list;
        }

        private static Type GetGenericInterface(Type type, Type definition)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            {
                return type;
            }
            return Array.Find(type.GetInterfaces(), i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }
    }
}
