/*
 * A power-up that clears combinable layer-0 blockers from the tapped tile and from up to a
 * level-dependent number of other random ones. ApplyPUB checks the tapped tile and starts a
 * coroutine on the scene. The coroutine picks the targets and spawns a splash effect on each.
 * Effect callbacks drive a shared animationState: "destroy" breaks every chosen blocker. The
 * coroutine then waits for "complete" and the "PUBAbilityComplete" message before
 * PUBHasBeenApplied.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class MudRemover : PUB
{
	public MudRemover() : base()
	{
		
	}

	public override string Name
	{
		get
		{
			return "Capt. Splash";
		}
	}

	public override string AudioPrefix {get {return "CaptSplash";}}

	public override string ShortAbilityText
	{				
		get
		{
			return "Charge a hose! \n I'm going to remove \n " + GetStringXForLevel(this.Level) + " dirty Mud tiles";
		}
	}
	
	public override string ShortChargeText
	{
		get
		{
			return "Collect any animal to charge up";
		}
	}

	public override string ActivationText
	{
		get
		{
			return "Choose a tile and remove " + GetStringXForLevel(this.Level) + " of whatever was on it"; 
		}
	}

	protected override string BaseFrameLabel
	{
		get
		{
			return "pub_c_MudRemover";
		}
	}

	public override string ChargeIcon
	{
		get
		{
			return "chargeIcon_AnyAnimal";
		}
	}

	/// <summary>
	/// A new array is built on each read. RecommendedLevels holds entries that also appear here.
	/// </summary>
	public override int[] UsableLevels
	{
		get
		{
			return new int[] {22, 23, 24, 25, 26, 27, 28, 29, 30, 34, 35, 39, 44, 45, 47, 48, 50, 60, 64, 66, 69, 71, 76, 77, 79, 80, 84, 86, 89, 91, 93, 94, 95, 98, 100, 101, 102, 103, 104, 105, 107, 110, 111, 114, 116, 117, 119};			
		}
	}
	
	public override int[] RecommendedLevels
	{
		get
		{
			return new int[] {29, 30, 39};			
		}
	}
	
	/// <summary>
	/// Total blockers cleared, including the tapped one. Level must be 0 to 15. Level 0 gives 0:
	/// the coroutine's count becomes -1, so only the tapped tile is cleared. Level 1 gives the
	/// tapped tile plus 2.
	/// </summary>
	protected override int GetXForLevel(int level)
	{
		int[] xValues = new int[] {0, 3, 4, 5, 7, 8, 9, 11, 12, 13, 15, 16, 17, 19, 20, 21};

		return xValues[level];
	}

	protected override string GetStringXForLevel(int level)
	{
		return GetXForLevel(level).ToString();
	}

	public override int UnlockedAtLevel
	{
		get
		{
			return 23;
		}
	}

	public override bool IsPremium
	{
		get
		{
			return false;
		}
	}
	
	public override bool IsTargetRequired()
	{
		return true;
	}

	public override bool ApplyPUB (FarmGameScene gameScene, int x = -1, int y = -1)
	{
		if (startDoPUBMudRemover(gameScene, x, y, GetXForLevel(this.Level)))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Charge per animal is 100 / (10 × 2^usageCount). The first use takes 10 animals and the
	/// second takes 20 (5 each), halving with no upper bound.
	/// </summary>
	public override float DetermineChargeForAnimalCollect(int animalType, int level, int usageCount)
	{
		return (float)(100.0 / (10.0 * Math.Pow(2, usageCount)));
	}

	/// <summary>
	/// Only a combinable blocker on layer 0 counts, whether or not an animal lies under it. param
	/// is not read.
	/// </summary>
	public override bool ValidateTile(GameTile<Transform> gameTile, object param)
	{
		Blocker blocker = GameScene.GetCubeFromGameTile(gameTile, 0) as Blocker;
		if (blocker != null && blocker.IsCombinable == true)
		{
			return true;
		}
		return false;
	}

	bool startDoPUBMudRemover(FarmGameScene gameScene, int x, int y, int numberOfTilesToRemove)
	{
		GameTile<Transform> gameTile = gameScene.GameBoard[x, y];
		if (gameScene.ActivePUB.ValidateTile(gameTile) == false)
		{
			return false;
		}
		gameScene.StartCoroutine(doPUBMudRemover(gameScene, x, y, numberOfTilesToRemove));
		return true;
	}

	IEnumerator doPUBMudRemover(FarmGameScene gameScene, int x, int y, int numberOfTilesToRemove)
	{
		yield return new WaitForEndOfFrame();
		
		// Every effect callback writes this one variable, so it holds the latest event from any of
		// them.
		int animationState = 0;

		gameScene.ActivePUB.StartApplyPUB();

		GameTile<Transform> firstGameTile = gameScene.GameBoard[x, y];
					
		List<GameTile<Transform>> chosenTiles = new List<GameTile<Transform>>(numberOfTilesToRemove + 1);
		chosenTiles.Add(firstGameTile);
		numberOfTilesToRemove--;
		
		List<GameTile<Transform>> validTiles = new List<GameTile<Transform>>(gameScene.GameBoard.Width * gameScene.GameBoard.Height);
		// Candidates come from AllTilesByFormationB and exclude the tapped tile. The same clamp
		// and no-repeat random picks as above follow.
		foreach (GameTile<Transform> currentGameTile in gameScene.GameBoard.AllTilesByFormationB(x, y))
		{
			if (currentGameTile != firstGameTile && 
			    gameScene.ActivePUB.ValidateTile(currentGameTile)) 
				validTiles.Add(currentGameTile);
		}
		
		numberOfTilesToRemove = Math.Min(numberOfTilesToRemove, validTiles.Count);
		
		while (numberOfTilesToRemove > 0)
		{
			int randomIndex = UnityEngine.Random.Range(0, validTiles.Count);
			GameTile<Transform> randomGameTile = validTiles[randomIndex];
			validTiles.Remove(randomGameTile);
			
			chosenTiles.Add(randomGameTile);
			
			numberOfTilesToRemove--;
		}

		for (int i = 0; i < chosenTiles.Count; i++)
		{
			GameTile<Transform> pickedGameTile = chosenTiles[i];
			spawnMudRemoverEffect(gameScene, pickedGameTile, (eventName, param) =>
			                      {
				if (eventName == "destroy")
				{
					animationState = 1;
				}
				else if (eventName == "complete")
				{
					animationState = 2;
				}
				      });
		}

		bool waitForPUBAnimationComplete = true;
		// Registered before the break step, so the flag is already listening while blockers break.
		Messenger.AddListener("PUBAbilityComplete", () =>
		                      {
			waitForPUBAnimationComplete = false;
		                      }, true);
		// The break step starts once any effect has reported "destroy".
		while(animationState < 1)
		{		
			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < chosenTiles.Count; i++)
		{
			GameTile<Transform> pickedGameTile = chosenTiles[i];
			startMudRemovingProcess(gameScene, pickedGameTile);
		}

		// Ends only when the latest event is "complete" and the ability message has arrived. yield
		// return 0 waits one frame.
		while(animationState < 2 || waitForPUBAnimationComplete)
		{
			yield return 0;
		}

		gameScene.ActivePUB.PUBHasBeenApplied();
	}

	/// <summary>
	/// Requires the tile to still hold its layer-0 blocker, as checked when it was chosen; a null
	/// here would throw.
	/// </summary>
	void startMudRemovingProcess(FarmGameScene gameScene, GameTile<Transform> pickedGameTile)
	{
		Blocker blocker = GameScene.GetCubeFromGameTile(pickedGameTile, 0) as Blocker;
		
		//remove combinable blocker when it is combinable
		if (blocker.IsCombinable)
		{
			gameScene.TryBreakCombinableCage(pickedGameTile);
		}
	}

	/// <summary>
	/// The callback given to SpawnFarmFx is what moves animationState in the coroutine. The
	/// position falls back to the tile's transform when layer 1 is empty.
	/// </summary>
	void spawnMudRemoverEffect(FarmGameScene gameScene, GameTile<Transform> pickedGameTile, System.Action<string, object> callback = null)
	{
		Cube tileCube = GameScene.GetCubeFromGameTile(pickedGameTile, 1);
		Blocker blocker = GameScene.GetCubeFromGameTile(pickedGameTile, 0) as Blocker;
		
		// A mud or cage with no animal under it takes the effect at its tile.
		Vector3 cubePosition = (tileCube != null ? tileCube.transform : pickedGameTile.UserData).position;

		cubePosition.z = -1f;
				
		//a combinable blocker makes the tile a valid target, with or without an animal under it
		if (blocker != null && blocker.IsCombinable == true)
		{
			gameScene.SpawnFarmFx(gameScene.SplashWaterEffect, cubePosition, Quaternion.identity, false, 0f, callback);
		}
	}
}
