/*
 * Flattens an instance of T into key/value pairs and hands each pair to a callback rather than
 * returning a collection. Convert walks the fields in the base class's fieldArr, builds each key
 * from rootName and the field name with ConverterUtility.CreateKey, and passes the field to
 * RecursiveFlatten. RecursiveFlatten handles each field by its kind: primitives pass their raw
 * value, arrays and lists are joined into one string, and dictionaries and ForceParse objects are
 * serialised whole. Other objects are descended into field by field, with nested keys.
 */
namespace NorneRel.Data
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Text;
    using UnityEngine;

    public class ConvertToKV<T> : DataConverter<T> where T : new()
    {
        /// <summary>
        /// One serializer per converter, used for dictionaries, ForceParse objects and
        /// non-primitive collection elements.
        /// </summary>
        IDataSerializer serializer = DataSerializer.GetSerializer();

        public ConvertToKV(string rootName) : base(rootName)
        {
        }

        public void Convert(T data, Action<string, object> callback)
        {
            // Null data only logs a warning; nothing is flattened.
            if (data == null) {
                Debug.LogWarning(string.Format("DataConverter<{0}> | data to flatten is null.", typeof(T).ToString()));
                return;
            }

            foreach (FieldInfo field in fieldArr)
            {
                string rootKey = ConverterUtility.CreateKey(rootName, field.Name);

                RecursiveFlatten(rootKey, field, data, callback);
            }
        }

        private string ObjectToString(object member)
        {
            return serializer.Serialize(member);
        }

        private string ArrayToString(object member)
        {
            string finalValue = string.Empty;
            // Joins the elements with ConcatMember, serialising null and non-primitive ones. For
            // [1, 2] the result is ConcatMember("1", "2"). While the joined value is still empty,
            // the next element replaces it.
            foreach (var value in (member as IEnumerable))
            {
                string memberValue;
                if (value == null || !ConverterUtility.IsPrimitive(value.GetType()))
                {
                    memberValue = serializer.Serialize(value);
                }
                else
                {
                    memberValue = value.ToString();
                }

                if (string.IsNullOrEmpty(finalValue))
                {
                    finalValue = memberValue;
                }
                else
                {
                    finalValue = ConverterUtility.ConcatMember(finalValue, memberValue);
                }
            }

            // An empty collection gives an empty string, while a null collection field gives null
            // in RecursiveFlatten.
            return finalValue;
        }

        private void RecursiveFlatten(string valueKey, FieldInfo field, object member, Action<string, object> callback)
        {
            Type fieldType = field.FieldType;

            // Only an attribute declared directly on this field counts, and it affects only the
            // object case.
            bool forceParse = field.GetCustomAttributes(typeof(ForceParse), false).Length > 0;
            ConverterUtility.ConvertType convertType = ConverterUtility.GetConvertType(fieldType);

            // A convert type not matched by any case below produces no callback for the field.
            switch (convertType)
            {
                case ConverterUtility.ConvertType.PRIMITIVE:
                    object fieldData = field.GetValue(member);
                    callback(valueKey, fieldData);
                    break;
                case ConverterUtility.ConvertType.ARRAY:
                case ConverterUtility.ConvertType.LIST:
                    fieldData = field.GetValue(member);

                    string listValue = (fieldData != null ? ArrayToString(fieldData) : null);
                    callback(valueKey, listValue);
                    break;
                case ConverterUtility.ConvertType.DICTIONARY:
                    fieldData = field.GetValue(member);
                    string finalDictionaryValue = ObjectToString(fieldData);
                    callback(valueKey, finalDictionaryValue);
                    break;
                case ConverterUtility.ConvertType.OBJECT:
                    {
                        if (forceParse)
                        {
                            fieldData = field.GetValue(member);
                            string finalValue = ObjectToString(fieldData);
                            callback(valueKey, finalValue);
                        }
                        else
                        {
                            // Descends through the declared type's public instance fields, reading
                            // the nested object from member on each pass. If that nested object is
                            // null, every child key is reported with null and nothing deeper is
                            // visited.
                            Type childType = fieldType;
                            FieldInfo[] childFields = childType.GetFields(BindingFlags.Public | BindingFlags.Instance);
                            foreach (FieldInfo childField in childFields)
                            {
                                string childKey = ConverterUtility.CreateKey(valueKey, childField.Name);
                                object childData = field.GetValue(member);

                                if (childData != null)
                                {
                                    // The child field is read from the nested object, so each
                                    // level of depth adds one CreateKey step to the key.
                                    RecursiveFlatten(childKey, childField, childData, callback);
                                }
                                else
                                {
                                    callback(childKey, null);
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }
}
