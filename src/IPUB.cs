/// <summary>
/// A power-up as the PUB center upgrades it.
/// </summary>
public interface IPUB
{
    int CostForNextUpgrade();
    bool IsUpgradable();
    bool Upgrade();
}
