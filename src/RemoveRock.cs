/*
 * Handles a booster that needs no target. ApplyPUB gathers every rock that passes ValidateTile at
 * that moment and starts a coroutine that shuffles them and keeps as many as the booster level
 * allows. The coroutine waits for the PUBFirstAnimComplete message from the character's animation,
 * then breaks the chosen rocks one by one after short random pauses. Finally it waits for
 * PUBAbilityComplete and reports the booster applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Knocks one level off random rocks ("HeavyBlocker" obstacles) on the board; needs no target.
/// </summary>
public class RemoveRock : PUB
{
	private const string ROCK_NAME_PREFIX = "HeavyBlocker";

	public RemoveRock() : base()
	{
	}

	public override string Name
	{
		get
		{
			return "Billy the Kid";
		}
	}

	public override string AudioPrefix { get { return "BillyTheKid"; } }

	public override string ShortAbilityText
	{
		get
		{
			return "Headbutt time! \n I'm going to smash \n " + GetStringXForLevel(this.Level) + " rocks";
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
			return "Smash " + GetStringXForLevel(this.Level) + " rocks on the board";
		}
	}

	protected override string BaseFrameLabel
	{
		get
		{
			return "pub_c_RemoveRock";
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
		int[] xValues = new int[] {2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 10};

		// Like the other boosters' tables, a level outside 0 to 15 throws here.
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
			return 13;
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
		// 12 collects fill the meter the first time; each use doubles that.
		return (float)(100.0 / (12.0 * Math.Pow(2, usageCount)));
	}

	/// <summary>
	/// A rock in the cell that is not already breaking.
	/// </summary>
	public override bool ValidateTile(GameTile<Transform> gameTile, object param)
	{
		Blocker blocker = GameScene.GetCubeFromGameTile(gameTile, 1) as Blocker;
		return blocker != null && blocker.name.StartsWith(ROCK_NAME_PREFIX) && !blocker.IsBreaking && blocker.Level > 0;
	}

	public override bool ApplyPUB(FarmGameScene gameScene, int x = -1, int y = -1)
	{
		// Candidates are collected when the booster is applied; with no rock on the board nothing
		// starts and the call reports false.
		List<GameTile<Transform>> validTiles = gameScene.GameBoard.AllTilesByRow().Where(t => ValidateTile(t, null)).ToList();
		if (validTiles.Count == 0)
		{
			return false;
		}

		gameScene.StartCoroutine(doPUBRemoveRock(gameScene, validTiles, GetXForLevel(this.Level)));
		return true;
	}

	IEnumerator doPUBRemoveRock(FarmGameScene gameScene, List<GameTile<Transform>> validTiles, int numberOfRocks)
	{
		yield return new WaitForEndOfFrame();

		gameScene.ActivePUB.StartApplyPUB();

		// Ordering by a random key shuffles the list, and Take keeps the first numberOfRocks. For
		// example, level 0 asks for 2 rocks: with five candidates two random ones break, and with
		// a single candidate only that one breaks.
		List<GameTile<Transform>> chosenTiles = validTiles.OrderBy(t => UnityEngine.Random.value).Take(numberOfRocks).ToList();

		bool waitForAnimation = true;
		Messenger.AddListener("PUBFirstAnimComplete", () =>
		                      {
		                      	waitForAnimation = false;
		                      }, true);

		while (waitForAnimation)
		{
			yield return new WaitForEndOfFrame();
		}

		// With three rocks, each pause lies between a third of minRandomWaitTime and a third of
		// maxRandomWaitTime, so the breaks together span about the base range.
		float minRandomWaitTimePerCube = minRandomWaitTime / chosenTiles.Count;
		float maxRandomWaitTimePerCube = maxRandomWaitTime / chosenTiles.Count;
		foreach (GameTile<Transform> chosenTile in chosenTiles)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(minRandomWaitTimePerCube, maxRandomWaitTimePerCube));

			// The list was built before the animation wait, so a rock that has since started
			// breaking or dropped to level 0 is skipped.
			if (ValidateTile(chosenTile, null))
			{
				gameScene.BreakFarmBlocker(GameScene.GetCubeFromGameTile(chosenTile, 1) as Blocker);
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

		// This closes the StartApplyPUB call made at the start of the coroutine.
		gameScene.ActivePUB.PUBHasBeenApplied();
	}
}
