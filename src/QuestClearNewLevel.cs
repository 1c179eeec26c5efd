/// <summary>
/// Collect quest whose goal constructor sets the shared fields itself and sums goal targets into
/// TargetEventsCount. It inherits event handling and claiming from QuestCollect. Validate adds one
/// condition to the base unlock check: the furthest unlocked node must differ from the coming-soon
/// node. Description is a plain auto-property, so the constructor's text is kept as given.
/// </summary>
public class QuestClearNewLevel : QuestCollect {
	public QuestClearNewLevel(int tier, string id, string name, string description, FarmEventGoal[] goals, int reward, int 
	                           questUnlockedAtLevel, FarmEvent[] eventThatResetsProgress = null)
	{
		Tier = tier;
		Goals = goals; 
		Id = id;
		Name = name;
		Description = description;
		Reward = reward;
		QuestUnlockedAtLevel = questUnlockedAtLevel;
		foreach(FarmEventGoal goal in goals) {
			TargetEventsCount += goal.TargetCount;
		}
	}
	public QuestClearNewLevel(int tier, string id, string name, string description, FarmEvent farmEventToCount, int targetEventCount, int reward, int questUnlockedAtLevel, FarmEvent[] eventsThatResetsProgress = null) 
		: this(tier, id,name, description, new []{new FarmEventGoal(farmEventToCount, targetEventCount)}, reward, questUnlockedAtLevel, eventsThatResetsProgress){}
	
	
	public QuestClearNewLevel() {}
	
	public override string Description {get;protected set;}

	public override bool Validate (IFarmTasksInfo info)
	{
		return base.Validate(info) && info.GetFurthestLevel() != info.GetComingSoonNode();
	}
}
