using NorneRel.Data;
using System.Xml.Serialization;
using JsonFx.Json;

/// <summary>
/// Charge meter and activation state for the active power-up during one game scene.
/// </summary>
public class GamePUB {
	
	private int usageCount;
	/// <summary>
	/// Capped at maxLevel (100), so a meter at 95 charged by 20 reads 100.
	/// </summary>
	private float activeMeterLevel = 0;

	private float maxLevel = 100;
	private PUB activePUB;

	public event System.Action<float> ChargeChanged;
	private FarmGameScene gameScene;

	private GamePUBState _gamePUBState;
	private GamePUBState previousGamePUBState;
	public event System.Action<GamePUBState> PUBStateChanged;
	public event System.Action<bool> EnablePUBUIInput;

	public PUB ActivePUB { get { return activePUB; } }

	// Is reset when scene changes 
	public void Reset(FarmGameScene gameScene)
	{
		this.usageCount = 0;
		this.activePUB = FarmCubes.getInstance().PubCenterController.GetActivePUB();
		this.gameScene = gameScene;
		this.activeMeterLevel = 0;
		this.PUBState = GamePUBState.WaitingForBoard;
		// Raises ChargeChanged, so listeners show the emptied meter.
		resetCharge();
	}

	public GamePUBState PUBState
	{
		get {
			return this._gamePUBState;
		}
		private set {
			// Saved before every change, including setting the same state again.
			this.previousGamePUBState = this._gamePUBState; // Store current state before updating it
			this._gamePUBState = value;

			if(this.PUBStateChanged != null)
			{
				PUBStateChanged(value);
			}
		}
	}

	public GamePUBState GetPreviousPUBState()
	{
		return this.previousGamePUBState;
	}

	/// <summary>
	/// Enable PUB power up input on the controls
	/// Disabled when board is busy, when PUBinProgress is true
	/// </summary>
	public void EnableInputOnPUBUI(bool enable)
	{
		if(EnablePUBUIInput != null)
			EnablePUBUIInput(enable);
	}

	public string Name { get { return activePUB.Name; } }

	public bool IsTargetRequired()
	{
		return activePUB.IsTargetRequired();
	}
	
	public string GetActivationText()
	{
		return activePUB.ActivationText;
	}


	public void DebugFillBar(int charge){
		applyCharge(charge);
	}

	public void OnPUBCanBeActivated()
	{
		if (activeMeterLevel >= maxLevel)
		{
			PUBState = GamePUBState.ReadyToActivate;
		}
		else
		{
			PUBState = GamePUBState.Idle;
		}
	}
	
	public void OnPUBCannotBeActivated()
	{
		PUBState = GamePUBState.WaitingForBoard;
	}
	
	public void HandleAnimalCollection(int type, int level){
		if (activePUB != null)
		{
			// No charge is gained while a power-up is being targeted, applied or animated.
			if (PUBInProgress()){//to avoid getting charged adittionally when activating puk
				return;
			}

			float charge = activePUB.DetermineChargeForAnimalCollect(type, level, this.usageCount);
			applyCharge(charge);
		}
	}

	public void HandleMoveDone()
	{
		if (activePUB != null)
		{
			float charge = activePUB.DetermineChargeForMoveComplete();
			applyCharge(charge);
		}
	}

	private void applyCharge(float charge)
	{
		// Zero or negative charge is ignored, so the meter only goes down through resetCharge.
		if(charge <= 0) return;

		activeMeterLevel += charge;
		if (activeMeterLevel >= maxLevel)
		{
			activeMeterLevel = maxLevel;//max cap
		}
		if (ChargeChanged != null){
			ChargeChanged(activeMeterLevel);
		}
	}

	
	private void resetCharge(){
		activeMeterLevel = 0;
		if (ChargeChanged != null)
		{
			ChargeChanged(activeMeterLevel);
		}
	}
	
	public bool MeterIsFull()
	{
		return activeMeterLevel >= maxLevel;
	}

	public bool CanActivatePUB()
	{
		// A full meter is not enough; the board must also have reported that activation is
		// possible.
		return activeMeterLevel >= maxLevel && PUBState == GamePUBState.ReadyToActivate;
	}

	public bool PUBInProgress()
	{
		// Bit test across the in-progress flags; PUBAnimationEndSync and PUBEnded are not in the
		// set.
		return (PUBState & (GamePUBState.WaitForTargetPick | GamePUBState.WaitForApply | GamePUBState.PUBAnimationStartSync | GamePUBState.PUBApplied)) > 0;
	}

	public bool IsInActivatedState()
	{
		//All states where PUB is considered active
		return (PUBState & (GamePUBState.WaitForTargetPick | GamePUBState.WaitForApply)) > 0;
	}

	//Called from UI
	public void ActivatePUB()
	{
		if(IsTargetRequired())
		{
			PUBState = GamePUBState.WaitForTargetPick;
		}
		else
		{
			PUBState = GamePUBState.WaitForApply;
		}
	}

	public void CancelActivatePUB()
	{
		this.PUBState = GamePUBState.ReadyToActivate;
	}

	//Invoked from GamePubState.EnterState
	public void StartApplyPUB()
	{
		// The meter is emptied when applying starts, not when the activation is chosen, so
		// cancelling before this keeps the charge.
		resetCharge();
		PUBState = GamePUBState.PUBAnimationStartSync;
	}
	
	public void PUBApplyComplete()
	{
		this.PUBState = GamePUBState.PUBEnded;
		// The usage count feeds later charge calculations, so each use can change how fast the
		// meter fills.
		this.usageCount ++;
	}
	
	public void PickTarget(int x, int y)
	{
		// A refused target goes back to ReadyToActivate so the player can pick again.
		if(activePUB.ApplyPUB(gameScene, x, y))
		{
			PUBState = GamePUBState.WaitForApply;
		}
		else
		{
			PUBState = GamePUBState.ReadyToActivate;
		}
	}

	//Used when the PUB does not require interraction with the user
	public void ApplyPUB()
	{
		activePUB.ApplyPUB(gameScene);
	}

	public void PUBHasBeenApplied()
	{
		PUBState = GamePUBState.PUBApplied;
	}

	public bool ValidateTile(GameTile<UnityEngine.Transform> gameTile, System.Object param = null)
	{
		return activePUB.ValidateTile(gameTile, param);
	}

	// Each value is a distinct power of two so the flagged enums can be combined with | and checked with &
	public enum GamePUBState {
		Idle = 2,
		WaitingForBoard = 4,
		ReadyToActivate = 8,
		WaitForTargetPick = 16,
		WaitForApply = 32,
		PUBAnimationStartSync = 64,//wait for animation state
		PUBApplied = 128, // Actual PUB is applied based on pub.DoAction
		PUBAnimationEndSync = 256,// pub animation finished 
		PUBEnded = 512
	}
}
