/*
 * Raises random board animals one level each, as a power-up that needs no target. ApplyPUB filters
 * the board with ValidateTile and starts a coroutine on the scene. The coroutine picks the tiles,
 * waits for the "PUBFirstAnimComplete" message, and upgrades them one by one after random pauses.
 * It then waits for "PUBAbilityComplete" before calling PUBHasBeenApplied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Raises random animals on the board one level each; needs no target.
/// </summary>
public class UpgradeAnimals : PUB
{
	public UpgradeAnimals() : base()
	{
	}

	public override string Name
	{
		get
		{
			return "Chick Norris";
		}
	}

	public override string AudioPrefix { get { return "ChickNorris"; } }

	public override string ShortAbilityText
	{
		get
		{
			return "Feed me up! \n I'm going to upgrade \n " + GetStringXForLevel(this.Level) + " animals";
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
			return "Upgrade " + GetStringXForLevel(this.Level) + " random animals";
		}
	}

	protected override string BaseFrameLabel
	{
		get
		{
			return "pub_c_UpgradeAnimals";
		}
	}

	public override string ChargeIcon
	{
		get
		{
			return "chargeIcon_AnyAnimal";
		}
	}

	protected override int GetXForLevel(int level)
	{
		// Indexed by power-up level, 0 to 15.
		int[] xValues = new int[] {3, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17};

		// Level must be 0 to 15 or the lookup throws; for example, level 2 gives 4 animals.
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
			return 6;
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
		return false;
	}

	public override float DetermineChargeForAnimalCollect(int animalType, int level, int usageCount)
	{
		// 10 collects fill the meter the first time; each use doubles that.
		return (float)(100.0 / (10.0 * Math.Pow(2, usageCount)));
	}

	/// <summary>
	/// An animal below the top level, not busy, with nothing over it.
	/// </summary>
	public override bool ValidateTile(GameTile<Transform> gameTile, object param)
	{
		AnimalCube animalCube = GameScene.GetCubeFromGameTile(gameTile, 1) as AnimalCube;
		// Level below AC_MAXLEVEL + 1 lets an animal at AC_MAXLEVEL itself pass. Layer 0 must be
		// empty, so caged, muddied or hay-bound animals are skipped.
		return animalCube != null && animalCube.Level < AnimalCube.AC_MAXLEVEL + 1 && !animalCube.IsCombining && !animalCube.IsDestroyed
			&& GameScene.GetCubeFromGameTile(gameTile, 0) == null;
	}

	public override bool ApplyPUB(FarmGameScene gameScene, int x = -1, int y = -1)
	{
		List<GameTile<Transform>> validTiles = gameScene.GameBoard.AllTilesByRow().Where(t => ValidateTile(t, null)).ToList();
		// With no valid animal nothing starts and the caller gets false.
		if (validTiles.Count == 0)
		{
			return false;
		}

		gameScene.StartCoroutine(doPUBUpgradeAnimals(gameScene, validTiles, GetXForLevel(this.Level)));
		return true;
	}

	IEnumerator doPUBUpgradeAnimals(FarmGameScene gameScene, List<GameTile<Transform>> validTiles, int numberOfAnimals)
	{
		yield return new WaitForEndOfFrame();

		gameScene.ActivePUB.StartApplyPUB();

		// Random ordering shuffles the tiles, and Take keeps at most numberOfAnimals. With 2 valid
		// tiles and 5 wanted, both are upgraded.
		List<GameTile<Transform>> chosenTiles = validTiles.OrderBy(t => UnityEngine.Random.value).Take(numberOfAnimals).ToList();

		bool waitForAnimation = true;
		Messenger.AddListener("PUBFirstAnimComplete", () =>
		                      {
		                      	waitForAnimation = false;
		                      }, true);

		while (waitForAnimation)
		{
			yield return new WaitForEndOfFrame();
		}

		// Dividing by the count keeps the total pause within the min and max totals. For example,
		// a max of 2 seconds over 4 cubes allows at most 0.5 seconds each. The count is at least
		// 1, since validTiles was not empty.
		float minRandomWaitTimePerCube = minRandomWaitTime / chosenTiles.Count;
		float maxRandomWaitTimePerCube = maxRandomWaitTime / chosenTiles.Count;
		foreach (GameTile<Transform> chosenTile in chosenTiles)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(minRandomWaitTimePerCube, maxRandomWaitTimePerCube));

			// The animal may have changed while waiting; only one still valid is raised.
			if (ValidateTile(chosenTile, null))
			{
				AnimalCube animalCube = GameScene.GetCubeFromGameTile(chosenTile, 1) as AnimalCube;
				animalCube.Upgrade(animalCube.Level + 1, null, 0f);
			}
		}

		// The flag is reused for the second message, so it must be set back to true before the
		// second listener is added.
		waitForAnimation = true;
		Messenger.AddListener("PUBAbilityComplete", () =>
		                      {
		                      	waitForAnimation = false;
		                      }, true);

		while (waitForAnimation)
		{
			yield return new WaitForEndOfFrame();
		}

		gameScene.ActivePUB.PUBHasBeenApplied();
	}
}
