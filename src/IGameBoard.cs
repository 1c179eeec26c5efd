using System.Collections.Generic;

/// <summary>
/// The board as the virtual player sees it.
/// </summary>
public abstract class IGameBoard
{
    /// <summary>
    /// A possible swap. Tiles[0] is the tile of the cube that moves and completes the line; the
    /// others are the rest of that line where they stand now.
    /// </summary>
    public class Move
    {
        public IGameTile From;
        public IGameTile To;
        public List<IGameTile> Tiles;
    }

    public delegate void OnNewMoveFoundDelegate(IGameBoard.Move move);

    public abstract IEnumerable<IGameTile> AdjacentTiles(int x, int y);
}
