using System;

namespace VirtualPlayer
{
    /// <summary>
    /// Any other move, such as using the power-up: the filter attaches what it does to OnMove.
    /// </summary>
    public class CustomMove : PossibleMove
    {
        public event Action<VPlayerBridge> OnMove;
    }
}
