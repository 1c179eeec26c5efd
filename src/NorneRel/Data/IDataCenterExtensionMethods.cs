using NorneRel.Utilities.Mono;

namespace NorneRel.Data
{
    /// <summary>
    /// The fluent steps of IDataCenter.Initialize: IDataCenter.Initialize().WithSyncController(..)
    /// .WithMonoEngine(..).ProcessInit(online).
    /// </summary>
    public interface IDataCenterExtensionMethods
    {
        IDataCenterExtensionMethods WithSyncController(ISyncController value);

        IDataCenterExtensionMethods WithMonoEngine(MonoUtility value);

        /// <summary>
        /// Loads every registered module, then pulls from the server when online.
        /// </summary>
        void ProcessInit(bool runOnlineInitProcess = true);
    }
}
