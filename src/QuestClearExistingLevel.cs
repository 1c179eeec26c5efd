using System.Linq;
using UnityEngine;
/*
 * QuestClearExistingLevel 
 * This will be a quest that is fully accumulative of the farmEventToCount regardless of the number of events submitted in a single level.
 * If the user submits any new level other than the level that the quest targets, it will reset.
 */

public class QuestClearExistingLevel : QuestCollect
{
	/// <summary>
	/// Levels the quest may ask to replay; the first entry also sets the unlock threshold in
	/// Validate.
	/// </summary>
	int[] taggedLevels = new[] {11,14,18,22};
	public int TaggedLevel {get;private set;}
	public override string Description {
		get { return string.Format("Clear level {0} again", TaggedLevel); }
		protected set { }
	}
	public QuestClearExistingLevel(int tier, string id, string name, string description, FarmEventGoal[] goals, int reward, int 
	                               questUnlockedAtLevel, FarmEvent[] eventThatResetsProgress = null) : base(tier, id, name, description, goals, reward, questUnlockedAtLevel, eventThatResetsProgress) {}
	public QuestClearExistingLevel(int tier, string id, string name, string description, FarmEvent farmEventToCount, int targetEventCount, int reward, int questUnlockedAtLevel, FarmEvent[] eventsThatResetsProgress = null) 
		: this(tier, id,name, description, new []{new FarmEventGoal(farmEventToCount, targetEventCount)}, reward, questUnlockedAtLevel, eventsThatResetsProgress){}
	
	public QuestClearExistingLevel() {}
	
	#region Implementation of QuestBase
	public override void HandleEvent (FarmEvent farmEvent, int[] args) {
		base.HandleEvent(farmEvent, args);
		
		// Clearing an old level other than the tagged one wipes the first goal, even one counted
		// in the same call by the base handler.
		if(farmEvent == FarmEvent.ClearLevelOld && args != null && args.Length > 0 && args[0] != TaggedLevel) {
			// Only the first goal is reset; further goals keep their counts.
			Goals[0].Reset();	
		}
	}

	public override bool Validate (IFarmTasksInfo info)
	{
		// Strictly greater than the first tagged level, so at furthest level 11 the quest is
		// rejected.
		if(base.Validate(info) && info.GetFurthestLevel() > taggedLevels[0]) {
			var availabeLevels = taggedLevels.Where(number => number <= info.GetFurthestLevel()).ToList();
			// Validate rerolls the tagged level on every successful call; with furthest level 19
			// the pick is among 11, 14 and 18.
			TaggedLevel = availabeLevels[Random.Range(0,availabeLevels.Count)];
			return true;
		}
		return false;
	}

	#endregion
}
