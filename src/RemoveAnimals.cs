/*
 * Handles a booster that needs a target. When a valid animal is tapped, ApplyPUB starts a
 * coroutine on the scene. The coroutine picks that animal plus random valid others from the tiles
 * AllTilesByFormationA yields around it and starts their fly animation. It waits for the
 * PUBFirstAnimComplete message, then combines the animals one at a time after short random waits.
 * Finally it waits for PUBAbilityComplete and reports the booster applied. Both messages come from
 * PUBUIController's ability animation, so that animation's timing paces the coroutine, while
 * StartApplyPUB and PUBHasBeenApplied bracket the whole run on the scene's active booster.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the tapped animal and random others near it fly off the board, collected as if combined.
/// </summary>
public class RemoveAnimals : PUB
{
	public RemoveAnimals() : base()
	{
	}

	public override string Name
	{
		get
		{
			return "Ufo Moo";
		}
	}

	public override string AudioPrefix { get { return "UfoMoo"; } }

	public override string ShortAbilityText
	{
		get
		{
			return "Beam me up! \n I'm going to take away \n " + GetStringXForLevel(this.Level) + " animals";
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
			return "Tap on an animal to beam it and " + GetStringXForLevel(this.Level) + " others away";
		}
	}

	protected override string BaseFrameLabel
	{
		get
		{
			return "pub_c_RemoveAnimals";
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
		// Indexed by power-up level, 0 to 15; the tapped animal is one of them.
		int[] xValues = new int[] {3, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 18};

		// A level outside 0 to 15 falls outside the table and throws, so the booster level must
		// stay in that range.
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
			return 17;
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

	/// <summary>
	/// For example, usageCount 0 gives about 6.67 per animal collected, and usageCount 1 gives
	/// about 3.33.
	/// </summary>
	public override float DetermineChargeForAnimalCollect(int animalType, int level, int usageCount)
	{
		// 15 collects fill the meter the first time; each use doubles that.
		return (float)(100.0 / (15.0 * Math.Pow(2, usageCount)));
	}

	/// <summary>
	/// An animal that is not busy and has nothing over it.
	/// </summary>
	public override bool ValidateTile(GameTile<Transform> gameTile, object param)
	{
		AnimalCube animalCube = GameScene.GetCubeFromGameTile(gameTile, 1) as AnimalCube;
		return animalCube != null && !animalCube.IsCombining && !animalCube.IsDestroyed
			&& GameScene.GetCubeFromGameTile(gameTile, 0) == null;
	}

	public override bool ApplyPUB(FarmGameScene gameScene, int x = -1, int y = -1)
	{
		// The position check runs first, so the default -1, -1 of a call without a target returns
		// false before the board is indexed.
		if (!gameScene.GameBoard.IsPositionValid(x, y) || !ValidateTile(gameScene.GameBoard[x, y], null))
		{
			return false;
		}

		gameScene.StartCoroutine(doPUBRemoveAnimals(gameScene, x, y, GetXForLevel(this.Level)));
		return true;
	}

	IEnumerator doPUBRemoveAnimals(FarmGameScene gameScene, int x, int y, int numberOfAnimals)
	{
		// The work begins at the end of the frame, after ApplyPUB has already returned true to its
		// caller.
		yield return new WaitForEndOfFrame();

		gameScene.ActivePUB.StartApplyPUB();

		GameTile<Transform> firstGameTile = gameScene.GameBoard[x, y];
		List<GameTile<Transform>> chosenTiles = new List<GameTile<Transform>> { firstGameTile };
		List<GameTile<Transform>> validTiles = new List<GameTile<Transform>>();
		foreach (GameTile<Transform> currentGameTile in gameScene.GameBoard.AllTilesByFormationA(x, y))
		{
			// The tapped tile is left out here because it already heads chosenTiles and must not
			// be picked twice.
			if (currentGameTile != firstGameTile && ValidateTile(currentGameTile, null))
			{
				validTiles.Add(currentGameTile);
			}
		}

		// The tapped animal counts toward the total; the others are picked at random.
		int numberOfOthers = Math.Min(numberOfAnimals - 1, validTiles.Count);
		// For example, at level 0 the count is 3, so two others are wanted; with only one valid
		// neighbour, Math.Min lowers that to one, and with none the tapped animal goes alone.
		while (numberOfOthers > 0)
		{
			GameTile<Transform> randomGameTile = validTiles[UnityEngine.Random.Range(0, validTiles.Count)];
			// Removing the picked tile keeps the next random pick from choosing it again.
			validTiles.Remove(randomGameTile);
			chosenTiles.Add(randomGameTile);
			numberOfOthers--;
		}

		foreach (GameTile<Transform> chosenTile in chosenTiles)
		{
			(GameScene.GetCubeFromGameTile(chosenTile, 1) as AnimalCube).PlayAnimation(Cube.STATE.FLY);
		}

		bool waitForAnimation = true;
		Messenger.AddListener("PUBFirstAnimComplete", () =>
		                      {
		                      	waitForAnimation = false;
		                      }, true);

		while (waitForAnimation)
		{
			yield return new WaitForEndOfFrame();
		}

		// Spreading the wait over the chosen count keeps the whole removal roughly within
		// minRandomWaitTime to maxRandomWaitTime. For example, with four animals each pause lies
		// between a quarter of each bound.
		float minRandomWaitTimePerCube = minRandomWaitTime / chosenTiles.Count;
		float maxRandomWaitTimePerCube = maxRandomWaitTime / chosenTiles.Count;
		foreach (GameTile<Transform> chosenTile in chosenTiles)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(minRandomWaitTimePerCube, maxRandomWaitTimePerCube));

			// Each tile is checked again because during the waits an animal may have started
			// combining or been destroyed; such a tile is passed over, though its pause has
			// already run.
			if (ValidateTile(chosenTile, null))
			{
				Tile tile;
				AnimalCube animalCube = GameScene.GetCubeFromGameTile(chosenTile, 1, out tile) as AnimalCube;
				// The board is drawn with negative rows here, outside the flow.
				gameScene.CombineCube(tile, animalCube, false, false, 0.5f, true);
				animalCube.IsHidden = true;
			}
		}

		waitForAnimation = true;
		Messenger.AddListener("PUBAbilityComplete", () =>
		                      {
		                      	waitForAnimation = false;
		                      }, true);

		while (waitForAnimation)
		{
			yield return new WaitForEndOfFrame();
		}

		// This pairs with StartApplyPUB above and only runs after the ability animation has
		// signalled its end.
		gameScene.ActivePUB.PUBHasBeenApplied();
	}
}
