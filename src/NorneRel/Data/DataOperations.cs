using System.Collections.Generic;
using System.ComponentModel;

namespace NorneRel.Data
{
    /// <summary>
    /// Compares a module's data, flattened to keys under its root id, with the data center's
    /// key-value store, and makes one operation per key that differs.
    /// </summary>
    public class DataOperations<T> where T : new()
    {
        private IDataCenter dataCenter;
        private ConvertToKV<T> convertToKV;

        public DataOperations(IDataCenter dataCenter, string rootId)
        {
            this.dataCenter = dataCenter;
            this.convertToKV = new ConvertToKV<T>(rootId);
        }

        /// <summary>
        /// A changed value gives a set operation and a null value an unset one. Primitive values are
        /// written with their TypeConverter, the same one ConvertToObject reads them back with.
        /// </summary>
        public IOperationRequest[] GenerateOperations(T data)
        {
            List<IOperationRequest> operations = new List<IOperationRequest>();

            convertToKV.Convert(data, (key, value) =>
            {
                string text = value == null ? null : value as string ?? TypeDescriptor.GetConverter(value).ConvertToString(value);
                if (text == dataCenter.GetValue(key))
                {
                    return;
                }

                if (text == null)
                {
                    operations.Add(new UnsetOperationRequest(key));
                }
                else
                {
                    operations.Add(new SetOperationRequest(key, text));
                }
            });

            return operations.ToArray();
        }
    }
}
