/// <summary>
/// The match-3 level's states. The ids are fixed: the level scene compares them as numbers.
/// </summary>
public class Match3Flow : GameFlow
{
    public enum GameState
    {
        InitializeBoard = 0,
        Briefing = 1,
        WaitForUserInput = 2,
        ProcessInput = 3,
        ResolveBooster = 4,
        ResolveCombination = 5,
        RefillBoard = 6,
        Count = 7
    }

    public Match3Flow()
    {
        states = new GameFlow.State[(int)GameState.Count];
        for (int i = 0; i < states.Length; i++)
        {
            states[i] = new GameFlow.State(i);
        }
    }
}
