/// <summary>
/// One objective's progress as the virtual player gathers it.
/// </summary>
public class CollectedStat
{
    public string Name;
    public int Collected;
    public int Required;
}
