/*
 * Base for converters: keeps the root name and the public fields of T, read once at construction;
 * ForceParse marks an object field to be read whole from one key instead of field by field.
 */
using System;
using System.Reflection;

namespace NorneRel.Data
{
    public abstract class DataConverter<T> where T : new()
    {
        protected FieldInfo[] fieldArr;
        protected string rootName;

        public DataConverter(string rootName)
        {
            Type type = typeof(T);

            this.rootName = rootName;
            fieldArr = type.GetFields();
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ForceParse : Attribute
    {
        public ForceParse() : base() { }
    }
}
