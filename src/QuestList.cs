/*
 * Serializable list of quests exposed through the IQuest interface. The indexer setter and Add
 * cast to QuestBase, so other IQuest types throw an invalid cast exception. GenerateDefaultData
 * leaves the list empty.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class QuestList : IUserData
{
	public List<QuestBase> AllQuests;
	public QuestList() { AllQuests = new List<QuestBase> (); }

	public IQuest this[int i]
	{
		get { return AllQuests[i]; }
		set { AllQuests[i] = (QuestBase)value; }
	}
	#region Implementation of IUserData
	public DateTime DateCreated {
		get;
		set;
	}
	#endregion

	#region Implementation of IQuestList

	public int Count
	{
		get { return AllQuests.Count; }
	}

	public void Add(IQuest quest)
	{
		AllQuests.Add ((QuestBase)quest);
	}

	#endregion

	#region Implementation of IUserData

	public void GenerateDefaultData ()
	{
		
	}

	#endregion
}
