/*
 * Quest made of event goals: each submitted event advances every goal that targets it, and the
 * quest is claimable once all goals are full. Progress is the mean of the goals' progress and
 * CompletedEventsCount the sum of their counts, while TargetEventsCount is summed once in the
 * constructor. Listed reset events clear every goal, and a one-level quest drops partial progress
 * when a level succeeds. Validate unlocks the quest once the furthest level reaches
 * QuestUnlockedAtLevel, and Claim may run only once, on a claimable quest.
 */
using System;




public class QuestCollect : QuestBase
{
	
	public bool isOneLevelEvent;
	private FarmEvent[] eventsThatResetsProgress;

	public QuestCollect(int tier, string id, string name, string description, FarmEventGoal[] goals, int reward, int questUnlockedAfterLevel, FarmEvent[] eventsThatResetsProgress = null, bool isOneLevelEvent = false)
	{
		Tier = tier;
		Id = id;
		Name = name;
		Description = description;
		Goals = goals;
		Reward = reward;
		QuestUnlockedAtLevel = questUnlockedAfterLevel;
		this.eventsThatResetsProgress = eventsThatResetsProgress;
		this.isOneLevelEvent = isOneLevelEvent;
		foreach(FarmEventGoal goal in goals) {
			TargetEventsCount += goal.TargetCount;
		}
	}
	public QuestCollect(int tier, string id, string name, string description, FarmEvent farmEventToCount, int targetEventCount, int reward, int questUnlockedAfterLevel, FarmEvent[] eventsThatResetsProgress = null, bool isOneLevelEvent = false) 
		: this(tier, id,name, description, new []{new FarmEventGoal(farmEventToCount, targetEventCount)}, reward, questUnlockedAfterLevel, eventsThatResetsProgress, isOneLevelEvent){}
	
	public QuestCollect() {}
	#region Implementation of IQuest
	public override bool HasBeenClaimed {get;protected set;}
	public override int Tier {get;protected set;}
	public override FarmEventGoal[] Goals {get;protected set;}
	public override float Progress {
		get {
			int goalsCount = 0;
			float total = 0;
			foreach(FarmEventGoal goal in Goals) {
				total += goal.Progress();
				goalsCount++;
			}
			// Example: goals at 0.4 and 1 give 1.4 / 2 = 0.7.
			return total/goalsCount;
		}
	}
	public override bool IsClaimable {
		get { return !HasBeenClaimed && Progress == 1; }
	}
	public override int Reward {get;protected set;}
	public override string Id {get;protected set;}
	public override string Name {get;protected set;}
	public override string Description {get;protected set;}
	public override int TargetEventsCount {get;protected set;}
	public override int CompletedEventsCount {
		get {
			int total = 0;
			foreach(FarmEventGoal goal in Goals) {
				total += goal.Count;
			}
			return total;
		}
	}
	public override int QuestUnlockedAtLevel {get;protected set;}

	public override void HandleEvent (FarmEvent farmEvent, int[] args) {
		if(HasBeenClaimed) return;
		// Goals are indexed rather than walked with foreach because FarmEventGoal is a struct;
		// tracking a foreach copy would leave the array unchanged.
		for(int i = 0 ; i < Goals.Length; i++) {
			if(Goals[i].TargetEvent == farmEvent) {
				// The event's first argument is the amount to add; with null or empty arguments
				// the event counts as one.
				Goals[i].Track(args != null && args.Length > 0 ? args[0] : 1);
				
			}
			
		}
		if(eventsThatResetsProgress != null)
			foreach(FarmEvent eventResetEvent in eventsThatResetsProgress) {
				if(farmEvent == eventResetEvent) resetAllGoals();
			}
		// For a one-level quest, a level success keeps the goals only if all are full; otherwise
		// every goal restarts at zero.
		if(farmEvent == FarmEvent.LevelSuccess && isOneLevelEvent) {
			resetGoalsIfNotComplete();
		}
	}

	public override void Claim () {
		if(HasBeenClaimed || !IsClaimable) throw new InvalidOperationException("Shouldn't claim already claimed quests");
		HasBeenClaimed = true;
	}
	#endregion
	public override bool Validate (IFarmTasksInfo info)
	{
		return info.GetFurthestLevel() >= QuestUnlockedAtLevel;
	}

	void resetAllGoals() {
		for(int i = 0; i < Goals.Length; i++) {
			Goals[i].Reset();
		}
	}
	void resetGoalsIfNotComplete() {
		for(int i = 0; i < Goals.Length; i++) {
			if(Goals[i].Progress() != 1) {
				resetAllGoals();
				return;
			}
		}
	}
}
