/*
 * Shows the player's most recent soft reward. It reads the amount from the shared reward
 * controller, and a claim is reported back through returnData.
 */
using UnityEngine;


public class RewardPopup : SwfPopup
{
	public RewardPopup()
	{
	}

	public override void DidBecomeActive()
	{
		base.DidBecomeActive();
	}

	public override void DidBecomeDeactive()
	{
		base.DidBecomeDeactive();
	}

	private void setRewardAmountText(int amount)
	{
		base.SetTextField("textContainerRewardAmount01.txtRewardAmount", amount.ToString(), "Shadow");
	}

	/// <summary>
	/// Maps a reward amount to an intro animation. The 300 case reads the star count: with 2 stars
	/// it plays "transitionIn_0Plus2", otherwise "transitionIn_2Plus1". Any amount not listed plays
	/// no intro clip.
	/// </summary>
	private void setupMovieClipForDisplaying(int amount)
	{
		int stars = FarmCubes.getInstance().SoftRewardController.Stars;
		switch (amount)
		{
		case 100:
			base.gotoAndPlay("transitionIn_0Plus1");
			break;
		case 200:
			base.gotoAndPlay("transitionIn_1Plus1");
			break;
		case 300:
			if (stars == 2)
			{
				base.gotoAndPlay("transitionIn_0Plus2");
			}
			else
			{
				base.gotoAndPlay("transitionIn_2Plus1");
			}
			break;
		case 500:
			base.gotoAndPlay("transitionIn_1Plus2");
			break;
		case 600:
			base.gotoAndPlay("transitionIn_0Plus3");
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Both steps read LastRewardedAmount, so the text and the animation show the same value.
	/// </summary>
	private void setupRewardDetail()
	{
		setRewardAmountText(FarmCubes.getInstance().SoftRewardController.LastRewardedAmount);
		setupMovieClipForDisplaying(FarmCubes.getInstance().SoftRewardController.LastRewardedAmount);
	}

	protected override void InitPopup()
	{
		setupRewardDetail();
	}

	/// <summary>
	/// Claims before closing and adds DID_CLAIM to returnData before closeSelf. Any other button
	/// does nothing.
	/// </summary>
	protected override void handleClick(string buttonName)
	{
		if (buttonName == "buttonClaim01")
		{
			FarmCubes.getInstance().SoftRewardController.ClaimLastRewardedAmount();
			base.returnData.Add("DID_CLAIM", "true");
			base.closeSelf("transitionOut", null);
			return;
		}
	}
}
