/// <summary>
/// A cell of a game board: column X, row Y (row 0 at the top).
/// </summary>
public interface IGameTile
{
    uint X { get; }
    uint Y { get; }
}
