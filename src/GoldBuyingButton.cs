/*
 * Shows the player's gold in a text field, seeded from GoldStore at start and refreshed on each
 * gold-change event, and opens the buy-gold popup when the mini add button is clicked.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoldBuyingButton : SwfScreen {
	private void setGoldAmountText(string number) {
		SetTextField ("goldCounterTextHolder.txtGoldCounter", number, "Shadow");
	}
    private void setCurrentGold() {
		setGoldAmountText(GoldStore.GetGoldLeft().ToString());
	}
	protected override void Start () {
		base.Start ();
		setCurrentGold();
		// Subscribing after the initial fill means later changes overwrite the text; the event is
		// static.
		GoldStore.OnGoldChanged += handleGoldChanged;
	}
	protected override void handleClick(string buttonName) {
		switch (buttonName) {
		case "buttonMiniAdd":
			FarmSoundManager.Instance.Play ("FCSidePanelIn".GetHashCode ());
			FarmCubeAnalytics.getInstance().ViewThisScreenFrom(Analytics.ScreenType.GoldScreen, Analytics.ScreenType.MapScreen);
			PopupManager.SpawnPopup (PopupType.BuyGoldPopup, null, null);
			break;
		}
    }
	private void handleGoldChanged(int gold) {
		setGoldAmountText(gold.ToString());
    }
	void OnDestroy() {
		// Unsubscribes so the static event no longer calls into this destroyed screen.
		GoldStore.OnGoldChanged -= handleGoldChanged;
	}
}
