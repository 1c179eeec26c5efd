namespace NorneRel.Data
{
    /// <summary>
    /// Marks the holder of a module's data; DataModelAbstract is the base of every model.
    /// </summary>
    public interface IDataModel
    {
    }
}
