// Stand-in for JsonFx 1.4's JsonFx.Json: [JsonName] renames a member, [JsonIgnore] skips it, and
// JsonMember maps a type's public fields and public properties that have a getter and a setter
// (the setter may be private, even in a base class) to their JSON names, for reader and writer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class JsonNameAttribute : Attribute
    {
        internal readonly string JsonName;

        public JsonNameAttribute(string jsonName)
        {
            JsonName = jsonName;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    internal sealed class JsonMember
    {
        private static readonly ConcurrentDictionary<Type, List<JsonMember>> cache = new ConcurrentDictionary<Type, List<JsonMember>>();

        public string Name;
        public Type Type;
        private FieldInfo field;
        private PropertyInfo property;
        private MethodInfo setter;

        public object GetValue(object target)
        {
            return field != null ? field.GetValue(target) : property.GetValue(target, null);
        }

        public void SetValue(object target, object value)
        {
            if (field != null)
            {
                field.SetValue(target, value);
            }
            else
            {
                setter.Invoke(target, new object[] { value });
            }
        }

        /// <summary>Properties first, then fields, as JsonFx wrote them.</summary>
        public static List<JsonMember> Of(Type type)
        {
            return cache.GetOrAdd(type, Build);
        }

        /// <summary>The member with this JSON name: exact match first, then ignoring case.</summary>
        public static JsonMember Find(Type type, string name)
        {
            List<JsonMember> members = Of(type);
            return members.Find(m => m.Name == name) ?? members.Find(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static List<JsonMember> Build(Type type)
        {
            List<JsonMember> members = new List<JsonMember>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // A private setter declared in a base class is only visible through the declaring type.
                PropertyInfo declared = property.DeclaringType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                MethodInfo setter = property.GetSetMethod(true) ?? (declared != null ? declared.GetSetMethod(true) : null);
                if (property.GetGetMethod() != null && setter != null && property.GetIndexParameters().Length == 0)
                {
                    Add(members, new JsonMember { property = property, setter = setter, Type = property.PropertyType }, property);
                }
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Add(members, new JsonMember { field = field, Type = field.FieldType }, field);
            }
            return members;
        }

        private static void Add(List<JsonMember> members, JsonMember member, MemberInfo info)
        {
            JsonNameAttribute rename = (JsonNameAttribute)Attribute.GetCustomAttribute(info, typeof(JsonNameAttribute));
            member.Name = rename != null && !string.IsNullOrEmpty(rename.JsonName) ? rename.JsonName : info.Name;
            if (!Attribute.IsDefined(info, typeof(JsonIgnoreAttribute)) && !members.Exists(m => m.Name == member.Name))
            {
                members.Add(member);
            }
        }
    }
}
