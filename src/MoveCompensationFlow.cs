/// <summary>
/// The bonus phase after a level is cleared: every move left becomes a bonus upgrade. The scene
/// registers all the behaviour; this only holds the states.
/// </summary>
public class MoveCompensationFlow : GameFlow
{
    public enum MoveCompState
    {
        LevelClearedPopup,
        ClearUpgradedCubes,
        BonusSequencePopup,
        UpgradeRandomCubes,
        ResolveCombination,
        RefillBoard,
        EndOfLevelPopup,
        Count
    }

    public MoveCompensationFlow()
    {
        states = new GameFlow.State[(int)MoveCompState.Count];
        for (int i = 0; i < states.Length; i++)
        {
            states[i] = new GameFlow.State(i);
        }
    }
}
