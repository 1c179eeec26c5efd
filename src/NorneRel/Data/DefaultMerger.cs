namespace NorneRel.Data
{
    /// <summary>
    /// The merger of modules that name none: remote data wins unless it is null.
    /// </summary>
    public class DefaultMerger<T> : DataMergerAbstract<T> where T : new()
    {
    }
}
