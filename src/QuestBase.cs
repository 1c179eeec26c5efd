/// <summary>
/// Declares the shared contract for quests: tier, goals, reward, progress and claim state, with
/// event handling, claiming and validation left to subclasses. The XmlInclude attributes let
/// XmlSerializer write and read the three listed subclasses through a QuestBase reference.
/// </summary>
[System.Xml.Serialization.XmlIncludeAttribute(typeof(QuestClearNewLevel))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(QuestCollect))]
[System.Xml.Serialization.XmlIncludeAttribute(typeof(QuestClearExistingLevel))]
public abstract class QuestBase : IQuest
{
	public abstract bool IsClaimable
	{
		get;
	}

	public abstract int Tier
	{
		get;
		// Every override must supply a setter, but only subclass code can call it.
		protected set;
	}

	public abstract FarmEventGoal[] Goals
	{
		get;
		protected set;
	}

	public abstract float Progress
	{
		get;
	}

	public abstract int Reward
	{
		get;
		protected set;
	}

	public abstract string Id
	{
		get;
		protected set;
	}

	public abstract string Name
	{
		get;
		protected set;
	}

	public abstract string Description
	{
		get;
		protected set;
	}

	public abstract bool HasBeenClaimed
	{
		get;
		protected set;
	}

	public abstract int TargetEventsCount
	{
		get;
		protected set;
	}

	public abstract int CompletedEventsCount
	{
		get;
	}

	public abstract int QuestUnlockedAtLevel
	{
		get;
		protected set;
	}

	public abstract void HandleEvent(FarmEvent farmEvent, int[] args);

	public abstract void Claim();

	public abstract bool Validate(IFarmTasksInfo info);
}
