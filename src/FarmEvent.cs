/// <summary>
/// Events the game submits to FarmEventCenter for the daily farm tasks.
/// </summary>
public enum FarmEvent
{
	CollectCubeChicken,
	CollectCubeCow,
	CollectCubeGoat,
	CollectCubePig,
	CollectCubeSheep,
	CollectCubeTurkey,
	CollectCubeChickenStage4,
	CollectCubeCowStage4,
	CollectCubeGoatStage4,
	CollectCubePigStage4,
	CollectCubeSheepStage4,
	CollectCubeTurkeyStage4,
	DestroyCorn,
	DestroyWheat,
	DestroyGrass,
	FarmFrenzy,
	ClearLevelNew,
	ClearLevelOld,
	LevelStart,
	LevelSuccess,
	LevelFailed,
	LevelQuit
}
