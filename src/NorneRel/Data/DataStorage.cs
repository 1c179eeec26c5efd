namespace NorneRel.Data
{
    /// <summary>
    /// The local files of one account: a LocalStorage whose folder is the account id.
    /// </summary>
    public class DataStorage : LocalStorage
    {
        public DataStorage(string accountId) : base(accountId)
        {
        }
    }
}
