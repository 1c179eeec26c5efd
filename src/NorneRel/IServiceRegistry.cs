using System;

namespace NorneRel
{
    /// <summary>
    /// Holds one service object per type; ServiceRegistry is the implementation Services uses.
    /// </summary>
    public interface IServiceRegistry
    {
        void Dispose();

        /// <summary>
        /// Returns false, and keeps the old service, when the type is taken and overwriteExisting is false.
        /// </summary>
        bool RegisterService(Type type, object service, bool overwriteExisting = false);

        /// <summary>
        /// default(T) when nothing is registered under T.
        /// </summary>
        T GetService<T>();

        void RemoveService<T>();
    }
}
