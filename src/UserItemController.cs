using System;
using NorneRel.Data;

/// <summary>
/// The player's hearts, kept in the data center. Below the slot count, one heart comes back per
/// CYROTOConfig.HeartCooldown seconds of real time, also while the game is closed.
/// </summary>
public class UserItemController
{
	private UserDataModule<UserItemData> items;

	/// <summary>
	/// Set when a win unlocks a new level, so the map plays the unlock; not stored.
	/// </summary>
	public bool IsJustPassLevel { get; set; }

	public UserItemController(IDataCenter dataCenter)
	{
		this.items = new UserDataModule<UserItemData>(dataCenter);
	}

	public int Hearts
	{
		get
		{
			regenerateHearts();
			return items.Data.Hearts;
		}
	}

	/// <summary>
	/// The extra-heart booster raises the slots from the default to the extra count.
	/// </summary>
	public int GetHeartSlotCount()
	{
		CYROTOConfig config = CYROTOConfig.inst;
		return items.Data.Boosters.Contains(config.PlusMaxHeartBoosterName) ? config.ExtraHeartSlot : config.DefaultHeartSlot;
	}

	public bool IsHeartFull()
	{
		return Hearts >= GetHeartSlotCount();
	}

	/// <summary>
	/// Time until the next heart comes back; zero when the hearts are full.
	/// </summary>
	public TimeSpan GetTimeToNextHeartFulfilment()
	{
		if (IsHeartFull())
		{
			return TimeSpan.Zero;
		}

		DateTime nextHeart = new DateTime(items.Data.HeartRegenerationStart, DateTimeKind.Utc).AddSeconds(CYROTOConfig.inst.HeartCooldown);
		return nextHeart - DateTime.UtcNow;
	}

	/// <summary>
	/// False, and nothing used, when fewer hearts are left. Using a heart from full hearts starts
	/// the regeneration.
	/// </summary>
	public bool UseHeart(uint count = 1)
	{
		if (Hearts < count)
		{
			return false;
		}

		if (IsHeartFull())
		{
			items.Data.HeartRegenerationStart = DateTime.UtcNow.Ticks;
		}
		items.Data.Hearts -= (int)count;
		items.Save();
		return true;
	}

	/// <summary>
	/// Hearts never go above the slot count.
	/// </summary>
	public void AddHeart(uint count)
	{
		items.Data.Hearts = Math.Min(GetHeartSlotCount(), Hearts + (int)count);
		items.Save();
	}

	public void DebugRefillFullHeart()
	{
		items.Data.Hearts = GetHeartSlotCount();
		items.Save();
	}

	/// <summary>
	/// Adds the hearts whose cooldown has passed since the regeneration started; the start moves
	/// on by the cooldowns used.
	/// </summary>
	private void regenerateHearts()
	{
		UserItemData data = items.Data;
		int slots = GetHeartSlotCount();
		if (data.Hearts >= slots)
		{
			return;
		}

		long cooldown = TimeSpan.FromSeconds(CYROTOConfig.inst.HeartCooldown).Ticks;
		long regenerated = (DateTime.UtcNow.Ticks - data.HeartRegenerationStart) / cooldown;
		if (regenerated > 0)
		{
			data.Hearts = (int)Math.Min(slots, data.Hearts + regenerated);
			data.HeartRegenerationStart += regenerated * cooldown;
			items.Save();
		}
	}
}
