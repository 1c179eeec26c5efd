/// <summary>
/// A daily farm task: goals counted from farm events, a bean reward once claimable.
/// </summary>
public interface IQuest
{
	bool IsClaimable { get; }
	int Tier { get; }
	int Reward { get; }
	string Id { get; }
	string Name { get; }
	string Description { get; }
	bool HasBeenClaimed { get; }
	int TargetEventsCount { get; }
	int CompletedEventsCount { get; }

	void Claim();

	/// <summary>
	/// Whether the quest can be drawn for the player's progress.
	/// </summary>
	bool Validate(IFarmTasksInfo info);
}
