/// <summary>
/// Hay on a tile (layer 0) that hides the animal under it; the animal shows again, and can match,
/// once the hay is broken.
/// </summary>
public class HayBlocker : FarmBlocker
{
    public AnimalCube animal;

    public void ShowAnimal(bool show)
    {
        if (animal != null)
        {
            animal.IsHidden = !show;
        }
    }

    protected override void updateCombined()
    {
        base.updateCombined();
        if (IsDestroyed)
        {
            ShowAnimal(true);
        }
    }
}
