using System;

namespace VirtualPlayer
{
    /// <summary>
    /// Any other move, such as using the power-up: Execute runs what the filter attached to OnMove.
    /// </summary>
    public class CustomMove : PossibleMove
    {
        public event Action<VPlayerBridge> OnMove;

        public void Execute(VPlayerBridge bridge)
        {
            if (OnMove != null)
            {
                OnMove(bridge);
            }
        }
    }
}
