using System;

namespace VirtualPlayer
{
    /// <summary>
    /// Any other move, such as using the power-up: the filter attaches what it does to OnMove.
    /// </summary>
    public class CustomMove : PossibleMove
    {
        public event Action<VPlayerBridge> OnMove;

        /// <summary>Plays the move: runs what the filter attached.</summary>
        public void Execute(VPlayerBridge bridge)
        {
            if (OnMove != null)
            {
                OnMove(bridge);
            }
        }
    }
}
