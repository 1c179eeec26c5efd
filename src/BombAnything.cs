/*
 * A premium power-up, charged by collecting animals, that clears the tapped tile plus a
 * level-dependent number of random other valid tiles. ApplyPUB checks the tapped tile and starts a
 * coroutine on the scene. The coroutine picks the targets and plays a staggered fart effect on
 * each. It waits for the "PUBFirstAnimComplete" message, then combines or breaks what sits on each
 * tile. It waits for "PUBAbilityComplete" and reports completion through PUBHasBeenApplied.
 * ValidateTile checks both the tapped tile and every random candidate, so a change there affects
 * both.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class BombAnything : PUB
{
	/// <summary>
	/// Depth written into the front fart effect's spawn position in spawnFartDizzyEffects.
	/// </summary>
	private const float Z_FOR_FRONT_SWAP_ROPE = -1.05f;
	/// <summary>
	/// Depth written into the back spawn position in spawnFartDizzyEffects.
	/// </summary>
	private const float Z_FOR_BACK_SWAP_ROPE = 1.5f;

	public BombAnything() : base()
	{
		
	}

	public override string Name
	{
		get
		{
			return "Porkarella";
		}
	}

	public override string AudioPrefix {get {return "Porkarella";}}
	
	public override string ShortAbilityText
	{
		get
		{
			return "Cake! I love cake!\n Watch me eat cake and\n then fart "+ GetStringXForLevel(this.Level) +" blockers\n off the board!";
		}
	}
	
	public override string ShortChargeText
	{
		get
		{
			return "Collect any animals to charge up";
		}
	}

	public override string ActivationText
	{
		get
		{
			return "Tap on a tile to explode it and " + GetStringXForLevel(this.Level) + " other random  tiles."; 
		}
	}

	protected override string BaseFrameLabel
	{
		get
		{
			return "pub_c_BombAnything";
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
	/// Total tiles hit, including the tapped one, because the coroutine counts the tapped tile
	/// against this number. Level must be 0 to 15. For example, level 2 gives 5: the tapped tile
	/// plus 4 random others.
	/// </summary>
	protected override int GetXForLevel(int level)
	{
		int[] xValues = new int[] {3, 3, 5, 6, 8, 9, 11, 12, 14, 15, 17, 18, 20, 21, 23, 25};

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
			return 9999;
		}
	}
	public override bool IsPremium
	{
		get
		{
			return true;
		}
	}
	
	public override int PremiumCost
	{
		get
		{
			return 99;
		}
	}
	
	public override bool IsTargetRequired()
	{
		return true;
	}

	public override bool ApplyPUB (FarmGameScene gameScene, int x = -1, int y = -1)
	{
		if (startDoPUBBombAnything(gameScene, x, y, GetXForLevel(this.Level)))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Charge per animal collected is 100 divided by an entry that doubles with each use. The first
	/// use takes 15 animals (about 6.67 each) and the second takes 30. usageCount must be 0 to 14.
	/// </summary>
	public override float DetermineChargeForAnimalCollect(int animalType, int level, int usageCount)
	{
		int[] chargesToLevel = new int[] {15, 30, 60, 120, 240, 480, 960, 1920, 3840, 7680, 15360, 30720, 61440, 122880, 245760};
		
		return (100f / (chargesToLevel[usageCount]));
	}

	/// <summary>
	/// Empty tiles are rejected. A tile is valid when layer 1 holds a non-blocker cube and layer 0
	/// has no blocker, or when either layer holds a blocker. param is not read.
	/// </summary>
	public override bool ValidateTile(GameTile<Transform> gameTile, object param)
	{
		Cube tileCube = GameScene.GetCubeFromGameTile(gameTile, 1);
		Blocker blocker = GameScene.GetCubeFromGameTile(gameTile, 0) as Blocker;
		
		//if there is a removable cube, then it is a valid cube to apply pub on
		//also if it has a blocker it is a valid cube to apply PUB to 
		bool isValid = (tileCube != null && (tileCube is Blocker == false) && blocker == null)
			|| tileCube is Blocker || blocker != null;
		return isValid;
	}

	/// <summary>
	/// Validation goes through the scene's active power-up. On failure nothing starts and false is
	/// returned. On success the coroutine runs on the scene object.
	/// </summary>
	bool startDoPUBBombAnything(FarmGameScene gameScene, int x, int y, int numberOfTilesToRemove)
	{
		GameTile<Transform> gameTile = gameScene.GameBoard[x, y];
		if (gameScene.ActivePUB.ValidateTile(gameTile) == false)
		{
			return false;
		}
		gameScene.StartCoroutine(doPUBBombAnything(gameScene, x, y, numberOfTilesToRemove));
		return true;
	}
	
	IEnumerator doPUBBombAnything(FarmGameScene gameScene, int x, int y, int numberOfTilesToRemove)
	{
		// Waits for the end of the frame before StartApplyPUB marks the power-up as being applied.
		yield return new WaitForEndOfFrame();

		gameScene.ActivePUB.StartApplyPUB();
		
		GameTile<Transform> firstGameTile = gameScene.GameBoard[x, y];
		
		// The tapped tile is always first and uses up one of the count.
		List<GameTile<Transform>> chosenTiles = new List<GameTile<Transform>>(numberOfTilesToRemove + 1);
		chosenTiles.Add(firstGameTile);
		numberOfTilesToRemove--;
		
		int width = gameScene.GameBoard.Width;
		int height = gameScene.GameBoard.Height;
		List<GameTile<Transform>> validTiles = new List<GameTile<Transform>>(width * height);
		// Candidates are every valid tile except the tapped one. Their order is irrelevant because
		// picks are random.
		foreach (GameTile<Transform> currentGameTile in gameScene.GameBoard.AllTilesByFormationA(x, y))
		{
			if (currentGameTile != firstGameTile &&
			    gameScene.ActivePUB.ValidateTile(currentGameTile))
				validTiles.Add(currentGameTile);
		}
		
		// Clamps to what the board offers. For example, 4 wanted with 2 valid candidates gives 2.
		// Without this the loop would index an empty list.
		numberOfTilesToRemove = Math.Min(numberOfTilesToRemove, validTiles.Count);
		
		while (numberOfTilesToRemove > 0)
		{
			// The upper bound is exclusive for ints. Removing each pick from validTiles means no
			// tile is chosen twice.
			int randomIndex = UnityEngine.Random.Range(0, validTiles.Count);
			GameTile<Transform> randomGameTile = validTiles[randomIndex];
			validTiles.Remove(randomGameTile);
			
			chosenTiles.Add(randomGameTile);
			
			numberOfTilesToRemove--;
		}
		
		// The base wait range is split across the tiles, so the whole sequence stays near the same
		// length at any count. For example, 3 tiles with a maximum of 1.5 gives at most 0.5 per
		// tile.
		float minRandomWaitTimePerCube = minRandomWaitTime / chosenTiles.Count;
		float maxRandomWaitTimePerCube = maxRandomWaitTime / chosenTiles.Count;

		bool waitForAnimation = true;

		//start the farting process
		for (int i = 0; i < chosenTiles.Count; i++)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(minRandomWaitTimePerCube, maxRandomWaitTimePerCube));
			
			GameTile<Transform> pickedGameTile = chosenTiles[i];
			
			spawnFartDizzyEffects(gameScene, pickedGameTile);
		}

		// The flag is cleared only by this message, so removal starts once it arrives.
		Messenger.AddListener("PUBFirstAnimComplete", () =>
		                      {
		                      	waitForAnimation = false;
		                      }, true);
		
		while(waitForAnimation)
		{
			yield return new WaitForEndOfFrame();
		}

		//start removing cubes from board
		for (int i = 0; i < chosenTiles.Count; i++)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(minRandomWaitTimePerCube, maxRandomWaitTimePerCube));
			
			startRemovingProcess(gameScene, chosenTiles[i]);
		}

		// Reset so the second wait blocks until "PUBAbilityComplete" arrives.
		waitForAnimation = true;
		Messenger.AddListener("PUBAbilityComplete", () =>
		                      {
		                      	waitForAnimation = false;
		                      }, true);
		
		while(waitForAnimation)
		{
			yield return new WaitForEndOfFrame();
		}

		gameScene.ActivePUB.PUBHasBeenApplied();
	}

	/// <summary>
	/// An animal cube on layer 1 plays its dizzy animation. The callback parameter is not used.
	/// </summary>
	void spawnFartDizzyEffects(FarmGameScene gameScene, GameTile<Transform> gameTile, Action<string> callback = null)
	{
		Cube tileCube = GameScene.GetCubeFromGameTile(gameTile, 1);

		AnimalCube animalCube = tileCube as AnimalCube;

		if(animalCube != null)
		{
			animalCube.PlayAnimation(AnimalCube.STATE.DIZZY);
		}

		//Spawn Dizzy Effect here; a blocker with no cube on layer 1 takes it at its tile
		Vector3 spawnPosition = (tileCube != null ? tileCube.transform : gameTile.UserData).position;

		Vector3 backSpawnPosition = spawnPosition;

		// Only spawnPosition, with the front depth, is passed to SpawnFarmFx.
		spawnPosition.z = Z_FOR_FRONT_SWAP_ROPE;

		backSpawnPosition.z = Z_FOR_BACK_SWAP_ROPE;

		gameScene.SpawnFarmFx(gameScene.FrontFartingEffect, spawnPosition, Quaternion.identity, false);
	}

	/// <summary>
	/// Cases are checked in priority order. First is a non-blocker cube with no layer-0 blocker,
	/// then a layer-0 blocker, then a layer-1 blocker.
	/// </summary>
	void startRemovingProcess(FarmGameScene gameScene, GameTile<Transform> pickedGameTile)
	{
		Cube tileCube = GameScene.GetCubeFromGameTile(pickedGameTile, 1);

		Tile tile = GameScene.GetTileFromObject(pickedGameTile.UserData);

		Blocker blocker = GameScene.GetCubeFromGameTile(pickedGameTile, 0) as Blocker;
		Blocker blocker2 = GameScene.GetCubeFromGameTile(pickedGameTile, 1) as Blocker;
		Blocker blocker3 = GameScene.GetCubeFromGameTile(pickedGameTile, 1) as Blocker;

		//combine removable cube on any tile
		if (tileCube != null && 
			tileCube is Blocker == false &&
		    blocker == null)
		{
			// The cast requires any non-blocker cube on layer 1 to be an AnimalCube. The cube is
			// hidden at once rather than when the combine ends.
			gameScene.CombineCube(tile, (AnimalCube)tileCube, false, false, 0.5f, true);
			tileCube.IsHidden = true;
		}
		//remove combinable blocker when it is combinable
		else if (blocker != null) 
		{
			// Combinable blockers break through the cage path. Others go through the
			// chain-reaction break and are hidden only once their Level reaches 0.
			if(blocker.IsCombinable)
			{
				gameScene.TryBreakCombinableCage(pickedGameTile);
			}
			else
			{
				gameScene.BreakCageFromChainReaction(pickedGameTile);
				if (blocker.Level == 0)
				{
					blocker.IsHidden = true;
				}
			}	
		}
		//remove lock or bush type blocker which are not combinable
		else if (blocker2 != null) 
		{
			gameScene.BreakFarmBlocker(blocker2);
			if (blocker2.Level == 0)
			{
				blocker2.IsHidden = true;
			}
		}
		else if (blocker3 != null) 
		{
			gameScene.BreakFarmBlocker(blocker3);
			if (blocker3.Level == 0)
			{
				blocker3.IsHidden = true;
			}
		}
		else
		{
			// A tile matching none of the cases is left as it is.
			return;
		}
	}

	/// <summary>
	/// Spawns the splash water effect at the cube with depth -1, only for a removable cube with no
	/// layer-0 blocker. The callback is handed to SpawnFarmFx.
	/// </summary>
	void spawnGridRemoverEffect(FarmGameScene gameScene, GameTile<Transform> pickedGameTile, System.Action<string, object> callback = null)
	{
		Cube tileCube = GameScene.GetCubeFromGameTile(pickedGameTile, 1);
		Blocker blocker = GameScene.GetCubeFromGameTile(pickedGameTile, 0) as Blocker;

		Vector3 cubePosition = tileCube.transform.position;
		cubePosition.z = -1f;
		
		//if there is a removable cube, then it is a valid cube to apply pub on
		if (tileCube != null && tileCube is Blocker == false && blocker == null)
		{
			gameScene.SpawnFarmFx(gameScene.SplashWaterEffect, cubePosition, Quaternion.identity, false, 0f, callback);
		}
	}
	
}
