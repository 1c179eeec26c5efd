/// <summary>
/// The power-ups. Stored by name (JSON, XML) and used as the name of each power-up's art.
/// </summary>
public enum PUBType
{
    UpgradeAnimals,
    MudRemover,
    RemoveRock,
    RemoveAnimals,
    BombAnything,
    BeanFarmA
}
