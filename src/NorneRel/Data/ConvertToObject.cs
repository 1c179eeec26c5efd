using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

/**
 * LINKED FIELDNAME TO DATA
 * 
 * PRIMITIVES
 * fieldData
 * 
 * ARRAY
 * fieldData - data1|data2... ex: fans: 0|0|0
 * 
 * LIST
 * fieldData - data1|data2... ex: fans: 0|0|0
 * 
 * DICTIONARIES
 * fieldData - data1|data2... ex: val1|val2|val3 ... always key-value pair
 * 
 * OBJECTS
 * fieldData - serialized string ex: {fan0:100,fan1:100,fan2:100}
 * ex: work_generatorFans: {fan0:100,fan1:100,fan2:100}
 * 
 * 
 * serialize data
 * data token is a string which contains all fan level
 * 
 * DONT SET THIS FROM THE OUTSIDE
 */

namespace NorneRel.Data
{
    /// <summary>
    /// Rebuilds a T from flat keys named root-field, root-field-subfield and so on, one key per
    /// leaf field; each container is stored as a single '|'-joined value.
    /// </summary>
    public class ConvertToObject<T> : DataConverter<T> where T : new()
    {
		IDataSerializer serializer = DataSerializer.GetSerializer();
		
        public ConvertToObject(string rootName) : base(rootName){}

        /**
         * convert to original type based on root
         * @param kvCallback returns null if the query for key value pair fails
         */
        public T Convert(Func<string, string> kvCallback)
        {
            // Tracks whether any key was found at all, so a store with nothing under this root
            // yields default(T) rather than an all-default object.
            bool foundAnyKey = false;
            T result = new T();

            FieldInfo field;
            for (int i = 0; i < fieldArr.Length; ++i)
            {
                field = fieldArr[i];
				
                // 1 iteration is 1 property
                // create a key using name convention: root-field
                string key = ConverterUtility.CreateKey(rootName, field.Name);

                if (RecursiveUnFlatten(key, field, result, kvCallback)) {
					foundAnyKey = true;
				}
            }

            // Null for reference types when no key matched; callers treat that as "no data" and
            // generate defaults.
            return foundAnyKey ? result : default(T);
        }

        void ParseField(string key, FieldInfo field, object localData, string value)
        {
            // convert the fieldData from string data to its original value
            // i.e. string -> int
            TypeConverter typeConverter = TypeDescriptor.GetConverter(field.FieldType);
            // Throws if the stored text does not fit the field type; nothing here catches it, so
            // one bad value aborts the whole Convert.
            object convertedData = typeConverter.ConvertFromString(value);

            // pass result value to target data object
            field.SetValue(localData, convertedData);
        }

        void ParseArrayField(string key, FieldInfo field, object localData, string value)
        {
			string[] stringArr;
			// An empty or null value becomes a zero-length array, never a one-element array
			// holding an empty string.
			if (string.IsNullOrEmpty(value)) {
				stringArr = new string[0];
			}
			else {
				// Elements must not contain '|' themselves, or they split apart. For example
				// "0|0|0" gives three elements.
				stringArr = ConverterUtility.Split(value);
			}
			
			Type elementType = field.FieldType.GetElementType();
			
            // Strings and DateTime count as primitive here, so they go through the TypeConverter
            // and not the JSON serializer.
            bool isObjectFlag = !ConverterUtility.IsPrimitive(elementType);
            TypeConverter typeConverter = TypeDescriptor.GetConverter(elementType);

            // create new array
            Array resultArray = Array.CreateInstance(elementType, stringArr.Length);
            for(int i=0; i<stringArr.Length; i++)
            {
				// retrieve raw string from current index
                object result = ParseObject(isObjectFlag, stringArr[i], elementType, typeConverter);

                // pass result value to target array
                resultArray.SetValue(result, i);
            }

            // pass final string data to target array
            field.SetValue(localData, resultArray);
        }
        
        object ParseObject(bool isObjectFlag, string rawString, Type elementType, TypeConverter converter)
        {
            object result;

            if( isObjectFlag )
            {
                // First tries an untyped parse; if that does not give the element type, it parses
                // again with the target type.
                result = serializer.Deserialize(rawString);

                if (result == null || !elementType.IsAssignableFrom(result.GetType())) {
					result = serializer.Deserialize(rawString, elementType);
                }
            }
            else
            {
                result = converter.ConvertFromString(rawString);
            }

            return result;
        }

        void ParseListField(string key, FieldInfo field, object localData, string value)
        {
            // Null means the list ends up empty; the loop below is skipped.
            string[] stringArr = string.IsNullOrEmpty(value) ? null : ConverterUtility.Split(value);

            // clear current list contents & match api data
            object oldList = field.GetValue(localData);
            Type elementType = field.FieldType.GetGenericArguments()[0];

            bool isObjectFlag = !ConverterUtility.IsPrimitive(elementType);
            TypeConverter typeConverter = TypeDescriptor.GetConverter(elementType);

            // Reuses the existing list instance, so other holders of that reference see the new
            // contents.
            IList resultList = oldList as IList;
            if( resultList != null )
            {
                resultList.Clear();
            }
            else
            {
                // Only reached when the field was null or not an IList; needs a parameterless
                // constructor on the field type.
                resultList = Activator.CreateInstance(field.FieldType) as IList;
            }

            if( stringArr != null ) {
	            for(int i=0; i<stringArr.Length; i++)
	            {
					// retrieve raw string from current index
	                object result = ParseObject(isObjectFlag, stringArr[i], elementType, typeConverter);
	
	                // pass result value to target list
	                resultList.Add(result);
	            }
            }

            // pass final string data to target list
            field.SetValue(localData, resultList);
        }
        
        void ParseObjectField(string key, FieldInfo field, object localData, string value)
        {
            Type elementType = field.FieldType;

            bool isObjectFlag = !ConverterUtility.IsPrimitive(elementType);
            TypeConverter typeConverter = TypeDescriptor.GetConverter(elementType);

            object result = ParseObject(isObjectFlag, value, elementType, typeConverter);
            field.SetValue(localData, result);
        }
        
        /// <summary>
        /// Returns true if any key under this field was found. Nested objects without ForceParse
        /// are walked field by field, building keys such as root-a-b.
        /// </summary>
        bool RecursiveUnFlatten(string key, FieldInfo field, object localData, Func<string, string> kvCallback)
        {
            Type type = field.FieldType;
            ConverterUtility.ConvertType convertType = ConverterUtility.GetConvertType(type);

            bool canParse = false;

            // target is an object, but ForceParse makes it unflattenable
            if (convertType == ConverterUtility.ConvertType.OBJECT)
            {
                object[] attributes = field.GetCustomAttributes(typeof(ForceParse), false);
                // With ForceParse, an object field is read as one serialized value under its own
                // key instead of being walked.
                canParse = attributes.Length > 0;
            }

            if( canParse || convertType != ConverterUtility.ConvertType.OBJECT)
            {
                string value = kvCallback(key);
                // A null value means the key is absent: the field keeps its current value and the
                // result is false.
                if (value != null)
                {
                    // use 'field' for conversion
                    switch (convertType)
                    {
                        case ConverterUtility.ConvertType.PRIMITIVE:
                            // An empty primitive value still counts as found but leaves the field
                            // unchanged.
                            if (!string.IsNullOrEmpty(value))
                            {
                                ParseField(key, field, localData, value);
                            }
                            break;

                        case ConverterUtility.ConvertType.ARRAY:
                            ParseArrayField(key, field, localData, value);
                            break;

                        case ConverterUtility.ConvertType.LIST:
                            ParseListField(key, field, localData, value);
                            break;

                        case ConverterUtility.ConvertType.DICTIONARY:
                        // Dictionaries are always read as one serialized value.
                        case ConverterUtility.ConvertType.OBJECT:
                        default:
                            ParseObjectField(key, field, localData, value);
                            break;
                    }

                    return true;
                }

                return false;
            }
            else
            {
                // Loop through each instance field in the target class to make recursive call; the
                // static ones (an enum's values, decimal's constants) are of the type itself
                FieldInfo[] fieldArr = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

                // keep track of current local object
                object currObjectData = field.GetValue(localData);

                bool result = false;
                if( currObjectData == null ) {
					// A null nested object is created here but assigned back only if one of its
					// subkeys was found.
					currObjectData = Activator.CreateInstance(field.FieldType);
				}
				
                // only update field if any is found
                for (int i = 0; i < fieldArr.Length; ++i)
                {
                    FieldInfo fieldInfo = fieldArr[i];
                    string nextKey = ConverterUtility.CreateKey(key, fieldInfo.Name);

                    // The recursive call is placed before the || so every subfield is parsed even
                    // after one has already matched.
                    result = RecursiveUnFlatten(nextKey, fieldInfo, currObjectData, kvCallback) || result;
                }

                if( result ) {
					field.SetValue(localData, currObjectData);
				}
				
				return result;
            }
        }
    }

    public class ConverterUtility
    {
        // Converting types
        public enum ConvertType { PRIMITIVE, ARRAY, LIST, DICTIONARY, OBJECT };

        // delimiter for each character - Array, List, Dictionary
        const char ARRAY_DELIMITER = '|';

        // usually for depth 1 properties
        const char MEMBER_DELIMITER = '-';

        // NOTE: create a key using name convention: root-name
        public static string CreateKey(string root, string name) {
			// Used at every depth, so a field name that contains '-' can produce keys that collide
			// with nested paths.
			return root + MEMBER_DELIMITER + name;
		}
		public static string ConcatMember(string member, string result) {
			return member + ARRAY_DELIMITER + result;
		}
		public static string[] Split(string value) {
			return value.Split(new char[]{ ARRAY_DELIMITER });
		}

        // Array
        public static bool IsArray(Type type) {
			return type.IsArray;
		}
		
        // Dictionary
        public static bool IsDictionary(Type type) {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>);
        }

        // List
        public static bool IsList(Type type) {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        // primitive
        public static bool IsPrimitive(Type type) {
			// Any type not matched here and not an array, List<> or Dictionary<,> is treated as
			// OBJECT, including enums and decimal.
			return type.IsPrimitive || type.Equals(typeof(string)) || type.Equals(typeof(DateTime));
		}
        
        public static ConvertType GetConvertType(Type type)
        {
            if (IsPrimitive(type)) {
                return ConvertType.PRIMITIVE;
            }

            if (IsArray(type)) {
                return ConvertType.ARRAY;
            }

            if (IsList(type)) {
                return ConvertType.LIST;
            }

            if (IsDictionary(type)) {
                return ConvertType.DICTIONARY;
            }

            return ConvertType.OBJECT;
        }
    }
}
