/// <summary>
/// The flow of a power-up's use. The level scene keeps a field of this type; the power-up's states
/// themselves are tracked by GamePUB.
/// </summary>
public class PUBFlow : GameFlow
{
}
