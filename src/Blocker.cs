/// <summary>
/// A cube that does not match: it is broken instead, one Level per hit, and leaves the board when
/// its Level reaches 0. On layer 1 it fills its cell (wheat, corn, rock, wolf); on layer 0 it
/// covers the cell's animal (cage, mud, hay).
/// </summary>
public class Blocker : Cube
{
    public bool BreakableByBlast;

    /// <summary>
    /// A layer-0 blocker that breaks when the animal it covers is matched; the animal stays.
    /// </summary>
    public bool IsCombinable;

    /// <summary>
    /// Breaks when a neighbouring animal is combined.
    /// </summary>
    public bool BreakableByCombineRadius;

    public int MaxBlockerLevel = 1;

    public int Level { get; protected set; }

    public bool IsBreaking
    {
        get { return IsCombining; }
    }

    /// <summary>
    /// Takes one Level off; the break plays after the delay.
    /// </summary>
    public virtual void Break(float delay)
    {
        Level--;
        Combine(delay);
    }

    public override void Reset()
    {
        base.Reset();
        Level = MaxBlockerLevel;
    }

    protected override void updateCombined()
    {
        IsCombining = false;
        IsDestroyed = Level <= 0;
    }
}
