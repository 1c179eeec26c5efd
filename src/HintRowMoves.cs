/// <summary>
/// Holds the list of moves of one preferred hint row.
/// </summary>
public class HintRowMoves<T>
{
    public T Moves;

    public HintRowMoves(T moves)
    {
        Moves = moves;
    }
}
