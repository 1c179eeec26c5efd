using UnityEngine;

/*
 * FarmEventCenter is used by the UI to signal events from the UI such as obtaining a power up or finishing a level
 * The tasks which will then evaluate the progress of the events.
 */
public class FarmEventCenter {
	static FarmEventCenter instance;
	public static event System.Action<FarmEvent,int[]> EventFired;
	
	/*
	 * SubmitEvents are only for dispatching information from the UI to the quests, does not itself change the status of the quests
	 * Args will be converted to integers, and if there are more than 1 array input, only the first number will be registered
	 */
	public static void SubmitEvent(FarmEvent farmEvent, int[] args = null) {
		// EventFired is null when no quest has subscribed, so events submitted then are dropped
		// rather than queued.
		if(EventFired != null) {
			EventFired(farmEvent,args);
		}
	}
	
	/*
	 * Helper function that should only be used by the managers that handle the submitting events from the cubes.
	 */
	public static void SubmitCubeEvent(int type, int level) {
		// Types outside 1 to 6 submit nothing, and the stage 4 event below is sent in addition to
		// the plain collect event, never instead of it.
		switch(type) {
			case 1: SubmitEvent(FarmEvent.CollectCubeChicken); break;
			case 2: SubmitEvent(FarmEvent.CollectCubeCow); break;
			case 3: SubmitEvent(FarmEvent.CollectCubeGoat); break;
			case 4: SubmitEvent(FarmEvent.CollectCubePig); break;
			case 5: SubmitEvent(FarmEvent.CollectCubeSheep); break;
			case 6: SubmitEvent(FarmEvent.CollectCubeTurkey); break;
		}
		// A stage 4 cube therefore feeds both the general and the stage 4 quests.
		if(level == 4) switch(type) {
			case 1: SubmitEvent(FarmEvent.CollectCubeChickenStage4); break;
			case 2: SubmitEvent(FarmEvent.CollectCubeCowStage4); break;
			case 3: SubmitEvent(FarmEvent.CollectCubeGoatStage4); break;
			case 4: SubmitEvent(FarmEvent.CollectCubePigStage4); break;
			case 5: SubmitEvent(FarmEvent.CollectCubeSheepStage4); break;
			case 6: SubmitEvent(FarmEvent.CollectCubeTurkeyStage4); break;
		}
	}
}
