/// <summary>
/// Holds the list of moves of one preferred hint row.
/// </summary>
public class kk<T>
{
    public T Moves;

    public kk(T moves)
    {
        Moves = moves;
    }
}
