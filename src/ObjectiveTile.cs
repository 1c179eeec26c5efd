/// <summary>
/// A tile that is itself an objective: Level layers must be collected; 0 means collected.
/// </summary>
public class ObjectiveTile : Tile
{
    public int Level;

    public int Score = 100;

    public virtual void Collect(float delay)
    {
        if (Level > 0)
        {
            Level--;
        }
    }
}
