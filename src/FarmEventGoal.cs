/*
 * Counter toward a target number of one event kind; Track adds an amount and clamps at the target,
 * so Progress stays within 0 to 1.
 */
using System;
public struct FarmEventGoal {
	public int Count {get; private set;}
	public FarmEvent TargetEvent;
	public int TargetCount;
	public FarmEventGoal(FarmEvent targetEvent, int targetCount) : this(targetEvent, targetCount, 0) {
		
	}
	public FarmEventGoal(FarmEvent targetEvent, int targetCount, int count) {
		TargetEvent = targetEvent;
		TargetCount = targetCount;
		Count = count;
	}
	
	/// <summary>
	/// Example: target 5, count 4, Track(3) gives 7, clamped to 5, and Progress then returns 1.
	/// </summary>
	public void Track(int amount) {
		this.Count += amount;
		if(this.Count > TargetCount) {
			this.Count = TargetCount;
		}
	}
	public void Reset() {
		Count = 0;
	}

	public float Progress() {
		return Count < TargetCount ? Count / (float)TargetCount : 1;
	}
}
