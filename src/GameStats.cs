/// <summary>
/// What the player did in the current attempt: score, moves used and a counter per tracked thing
/// (the scene decides what each index counts).
/// </summary>
public class GameStats
{
    private readonly int[] stats;

    public GameStats(int statCount)
    {
        stats = new int[statCount];
    }

    public int Score { get; private set; }

    public int MoveUsed { get; private set; }

    public void TrackScore(int score)
    {
        Score += score;
    }

    public void TrackMove()
    {
        MoveUsed++;
    }

    /// <summary>Adds to counter index; an index outside the counters is ignored.</summary>
    public void TrackStat(int index, int count)
    {
        if (index >= 0 && index < stats.Length)
        {
            stats[index] += count;
        }
    }

    /// <summary>The counter, or 0 for an index outside the counters.</summary>
    public int GetStat(int index)
    {
        return index >= 0 && index < stats.Length ? stats[index] : 0;
    }

    public void Reset()
    {
        Score = 0;
        MoveUsed = 0;
        for (int i = 0; i < stats.Length; i++)
        {
            stats[i] = 0;
        }
    }
}
