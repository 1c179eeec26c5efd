// Stand-in for the virtual player, the outside agent that VPlayerBridge and the MoveFilter rules were
// written for: it loads a level through the bridge and, on each turn the game takes a move, lists the
// possible moves, lets every filter score them (each filter on Chance percent of the turns), plays
// the best (a swap through EmulatePlayerMove, any other move through CustomMove.Execute), and stops
// on the game's end-of-level callback with the statistics of the play.
using System.Collections.Generic;
using System.Linq;

namespace VirtualPlayer
{
    public class Agent
    {
        readonly VPlayerBridge bridge;
        readonly List<MoveFilter> filters;
        readonly List<int> starScores;

        public bool Ended;
        public bool Cleared;
        public int Moves;
        public int CustomMoves;
        public int Score;
        public int Stars;
        public readonly List<CollectedStat> Objectives = new List<CollectedStat>();

        /// <summary>Per filter name: how many of the played moves that filter had given points.</summary>
        public readonly Dictionary<string, int> Choices = new Dictionary<string, int>();

        /// <param name="starScores">the scores that give one, two and three stars</param>
        public Agent(VPlayerBridge bridge, List<MoveFilter> filters, List<int> starScores)
        {
            this.bridge = bridge;
            this.filters = filters;
            this.starScores = starScores;
        }

        /// <summary>Listens for the end of the level and loads it; false if the game has no such level.</summary>
        public bool Play(string levelName)
        {
            bridge.SetupEndLevelActions(stats => End(stats, true), stats => End(stats, false));
            return bridge.LoadLevel(levelName);
        }

        /// <summary>Makes a move if the game takes one now and the board has any.</summary>
        public void Turn()
        {
            if (Ended || !bridge.CanMakeMove())
            {
                return;
            }

            List<PossibleMove> moves = new List<PossibleMove>();
            if (bridge.FindAllPossibleMoves(move => moves.Add(new CubesMove { Move = move })) == 0)
            {
                return;
            }

            Dictionary<PossibleMove, List<string>> scoredBy = new Dictionary<PossibleMove, List<string>>();
            foreach (MoveFilter filter in filters.Where(f => UnityEngine.Random.value * 100f < f.Chance))
            {
                int[] before = moves.Select(m => m.iImportanceLevel).ToArray();
                filter.Exec(moves, bridge);
                for (int i = 0; i < moves.Count; i++)
                {
                    if (i >= before.Length || moves[i].iImportanceLevel > before[i])
                    {
                        if (!scoredBy.ContainsKey(moves[i])) scoredBy[moves[i]] = new List<string>();
                        scoredBy[moves[i]].Add(filter.Name);
                    }
                }
            }

            int best = moves.Max(m => m.iImportanceLevel);
            List<PossibleMove> bestMoves = moves.FindAll(m => m.iImportanceLevel == best);
            PossibleMove chosen = bestMoves[UnityEngine.Random.Range(0, bestMoves.Count)];
            CubesMove swap = chosen as CubesMove;
            if (swap != null)
            {
                if (!bridge.EmulatePlayerMove(swap.Move.From, swap.Move.To)) return;
                Moves++;
            }
            else
            {
                ((CustomMove)chosen).Execute(bridge);
                CustomMoves++;
            }

            List<string> names;
            foreach (string name in scoredBy.TryGetValue(chosen, out names) ? names.Distinct() : Enumerable.Empty<string>())
            {
                int count;
                Choices.TryGetValue(name, out count);
                Choices[name] = count + 1;
            }
        }

        void End(GameStats stats, bool cleared)
        {
            if (Ended)
            {
                return;
            }

            Ended = true;
            Cleared = cleared;
            Score = stats.Score;
            Stars = cleared ? starScores.Count(s => Score >= s) : 0;
            bridge.FillGatheredStatistics(Objectives);
        }
    }
}
