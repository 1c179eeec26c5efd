namespace NorneRel.Data
{
    /// <summary>
    /// Decides the data a module keeps when its local data meets remote data.
    /// </summary>
    public interface IDataMerger<T>
    {
        T Merge(T localData, T remoteData);
    }
}
