/*
 * Level data extended with objective targets: a score, per-obstacle break counts, a tile target,
 * corn and wheat counts, and animal and Eggcellent collection lists.
 */
using System.Collections.Generic;

public class FCLevelData : LevelData
{
	
	public int scoreObjective;
	public int[] breakObstaclesObjectives;

	public int collectObjectiveTile;

	// collect items
	public int collectCornObjective;
	public int collectWheatObjective;

	public List<FarmGameScene.AnimalCollectionData> collectAnimalObjectives;

	public List<FarmGameScene.EggcellentCollectionData> collectEggcellentObjectives;
}
