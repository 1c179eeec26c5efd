namespace VirtualPlayer
{
    /// <summary>
    /// A move the virtual player may make; the filters raise iImportanceLevel of the moves they favour.
    /// </summary>
    public abstract class PossibleMove
    {
        public int iImportanceLevel;
    }
}
