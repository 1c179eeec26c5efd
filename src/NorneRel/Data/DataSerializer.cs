/*
 * Holds one IDataSerializer for the whole process, creating a JsonFXSerializer on first request
 * unless SetSerializer installed another.
 */
namespace NorneRel.Data
{
    public class DataSerializer
    {
        static IDataSerializer impl;

        DataSerializer() {}

        public static IDataSerializer GetSerializer()
        {
            if( impl == null ) {
                impl = new JsonFXSerializer();
            }

            return impl;
        }

        public static void SetSerializer(IDataSerializer customImpl)
        {
            // Passing null makes the next GetSerializer create the default again.
            impl = customImpl;
        }
    }
}
