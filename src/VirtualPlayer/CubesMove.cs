namespace VirtualPlayer
{
    /// <summary>
    /// A swap of two cubes that makes a line.
    /// </summary>
    public class CubesMove : PossibleMove
    {
        public IGameBoard.Move Move;
    }
}
