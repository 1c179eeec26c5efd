/*
 * Debug popup that labels its buttons and, on click, edits player state directly: hearts, gold,
 * soft currency, level locks and saved progress. Reset and unlock close the popup and reload
 * AdvScene. The heart, gold and 1000-bean actions leave the popup open. Button names not listed do
 * nothing.
 */
using System;

public class GodModePopup : SwfPopup
{
	public GodModePopup()
	{
	}

	protected override void Start()
	{
		base.Start();
		base.SetTextField("buttonFullHeart.textHolderButton.txtButton", "Full Heart", "Shadow");
		base.SetTextField("buttonOutOfHearts.textHolderButton.txtButton", "Empty Hearts", "Shadow");
		base.SetTextField("buttonUnlockAllLevels.textHolderButton.txtButton", "Unlock all levels", "Shadow");
		// This label says Empty Beans, matching the buttonJumpToLevel branch in handleClick, which
		// drains soft currency.
		base.SetTextField("buttonJumpToLevel.textHolderButton.txtButton", "Empty Beans", "Shadow");
		base.SetTextField("buttonResetProgress.textHolderButton.txtButton", "Reset Progress", "Shadow");
		base.SetTextField("buttonEmptyGold.textHolderButton.txtButton", "Empty Gold", "Shadow");
		base.SetTextField("buttonSoftCurrency.textHolderButton.txtButton", "Purchase Beans", "Shadow");
	}

	private void OnDestroy()
	{
	}

	protected override void handleClick(string buttonName)
	{
		switch (buttonName)
		{
			case "buttonFullHeart":
				UserItemHandler.GetInstance().Controller.DebugRefillFullHeart();
				return;
			case "buttonOutOfHearts":
				{
					int hearts = UserItemHandler.GetInstance().Controller.Hearts;
					// Uses as many hearts as the player holds, leaving zero; the count is cast to
					// uint for UseHeart.
					UserItemHandler.GetInstance().Controller.UseHeart((uint)hearts);
					return;
				}
			case "buttonResetProgress":
				this.closeSelf("transitionOut", null);
				CYROTO.Reset();
				M3SceneManager.GetInstance().LoadScene("AdvScene", null);
				return;
			case "buttonEmptyGold":
				CYROTO.GoldStore.SpendGold(CYROTO.GoldStore.GetGoldLeft());
				return;
			case "buttonUnlockAllLevels":
				this.closeSelf("transitionOut", null);
				UserProgressHandler.GetInstance().Controller.UnlockAllLevel();
				M3SceneManager.GetInstance().LoadScene("AdvScene", null);
				return;
			case "buttonJumpToLevel":
				this.closeSelf("transitionOut", null);
				// Purchasing the negated balance drains it: with 250 beans this calls
				// Purchase(-250).
				FarmCubes.getInstance().SoftCurrencyController.Purchase(FarmCubes.getInstance().SoftCurrencyController.GetSoftCurrencyCount() * -1);
				return;
			case "buttonSoftCurrency":
				FarmCubes.getInstance().SoftCurrencyController.Purchase(1000);
				return;
			case "buttonBackAll01":
				this.closeSelf("transitionOut", null);
				break;
		}
	}
}
