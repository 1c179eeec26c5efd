using System.Collections.Generic;

namespace VirtualPlayer
{
    /// <summary>
    /// A rule of the virtual player: Exec raises the importance of the possible moves it favours
    /// (or adds moves of its own). Chance is the percentage of turns it is applied.
    /// </summary>
    public abstract class MoveFilter
    {
        protected int m_PreferencePoints;
        protected string m_sName;
        protected float m_Chance;

        public abstract string Name { get; set; }
        public abstract float Chance { get; set; }

        public abstract bool Exec(List<PossibleMove> Moves, VPlayerBridge bridge);
    }
}
