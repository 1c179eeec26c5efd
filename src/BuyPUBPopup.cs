/*
 * Shows a purchase popup for the PUB passed as the popup parameter, filling in its artwork, name
 * and gold cost, its charge and ability icons and texts. Each info bubble is visible only while
 * its button is held. Pressing buy spends the premium cost. If that succeeds, the popup reports
 * the purchase, unlocks the PUB, opens a confirmation popup and closes. If gold is short, it opens
 * the gold popup and, when that reports gold bought, tries the same spend once more.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using pumpkin.display;
using pumpkin.events;

public class BuyPUBPopup : SwfPopup
{
	
	PUB pub;
	SWFButton infoCharge;
	SWFButton infoAbility;
	MovieClip panelCharge;
	MovieClip panelAbility;
	
	protected override void InitPopup()
	{
		base.InitPopup();
		
		// param must hold a PUB, since every later method reads this field.
		pub = (PUB)param;

		setupInfoAndAbilityPanelAndButtons();

		GetMovieClip("pubCGI01").gotoAndStop(pub.GetFrameLabel(pub.Level));
		SetTextField("textContainerPubHeadline01.txtPubName", pub.Name, "Shadow");
		SetTextField("buyPUBPanel01.textHolderBuyPUBCost01.txtContainer", pub.PremiumCost.ToString(), "Shadow");
	}

	private void setupInfoAndAbilityPanelAndButtons()
	{
		MovieClip mc = GetMovieClip("buyPUBPanel01");

		panelCharge = mc.getChildByName("infoBubbleContainerCharge01").getChildByName("infoBubbleCharge01") as MovieClip;
		// Both bubbles start hidden, and the mouse handlers below toggle them.
		panelCharge.visible = false;
		panelAbility = mc.getChildByName("infoBubbleContainerAbility01").getChildByName("infoBubbleAbilty01") as MovieClip;
		panelAbility.visible = false;

		infoAbility = GetButton("buyPUBPanel01.buttonInfoAbility");
		infoCharge = GetButton("buyPUBPanel01.buttonInfoCharge");

		infoAbility.addEventListener(MouseEvent.MOUSE_DOWN, holdMouseAbility);
		infoCharge.addEventListener(MouseEvent.MOUSE_DOWN, holdMouseCharge);

		infoAbility.addEventListener(MouseEvent.MOUSE_UP, releaseMouseAbility);
		infoCharge.addEventListener(MouseEvent.MOUSE_UP, releaseMouseCharge);

		// Leaving the button also hides its bubble, so a release outside the button cannot leave
		// it showing.
		infoAbility.addEventListener(MouseEvent.MOUSE_LEAVE, releaseMouseAbility);
		infoCharge.addEventListener(MouseEvent.MOUSE_LEAVE, releaseMouseCharge);

		mc.getChildByName<MovieClip>("chargeIcon01").gotoAndStop(pub.ChargeIcon);
		mc.getChildByName<MovieClip>("abiltyIcon01").gotoAndStop("abilityIcon_" + pub.Type);	

		SetTextField("buyPUBPanel01.infoBubbleContainerAbility01.infoBubbleAbilty01.txtAbilty", pub.ShortAbilityText);
		SetTextField("buyPUBPanel01.infoBubbleContainerCharge01.infoBubbleCharge01.txtCharge", pub.ShortChargeText);
	}
	
	protected override void handleClick (string buttonName)
	{
		if(buttonName == "buttonClose" || buttonName == "buttonNo01")
		{
			closeSelf();
		}
		else if(buttonName == "buttonBuy01")
		{
			// The report and unlock run only when SpendGold returns true; otherwise the player is
			// sent to buy gold.
			if(CYROTO.GoldStore.SpendGold(pub.PremiumCost))
			{
				CYROTO.GoldStore.GoldSyncController.reportBuyPermanentBooster(getItemDetails());
				unlockPUBShowConfirmAndCloseSelf(pub);
			}
			else
			{
				PopupManager.SpawnPopup(PopupType.BuyGoldPopup, null, onBuyGoldDismissed);
			}

		}
	}
	
	private void onBuyGoldDismissed(SwfPopup popup, Dictionary<string, string> returnData)
	{
		// The retry runs only if the gold popup returned a GOLD_PURCHASED value other than "0". A
		// second shortfall here does nothing further and leaves this popup open.
		if(returnData.ContainsKey("GOLD_PURCHASED") && returnData["GOLD_PURCHASED"] != "0")
		{
			if(CYROTO.GoldStore.SpendGold(pub.PremiumCost))
			{
				CYROTO.GoldStore.GoldSyncController.reportBuyPermanentBooster(getItemDetails());
				unlockPUBShowConfirmAndCloseSelf(pub);
			}
		}
    }

	private string getItemDetails()
	{
		if(pub == null)
		{
			return string.Empty;
		}
		
		string frameLabel = pub.GetFrameLabel(0);

		// Drops the last character of the level-0 frame label, replaces the fifth character with
		// 'p' and appends 'a', so 'abcdefg' becomes 'abcdpfa'. The label needs at least six
		// characters or Remove throws.
		string pureBackLabel = frameLabel.Remove(frameLabel.Length-1);
		pureBackLabel = pureBackLabel.Remove(4,1).Insert(4,"p");

		pureBackLabel += "a";

		return pureBackLabel; 
	}
	
	private void unlockPUBShowConfirmAndCloseSelf(PUB pub)
	{
		// Analytics receives the raw level-0 frame label, not the string built by getItemDetails.
		FarmCubeAnalytics.getInstance().LogEventWithPUBId(pub.GetFrameLabel(0), FarmCubeAnalytics.PremiumPUBPurchaseAction.Get);
		FarmCubes.getInstance().PubCenterController.UnlockPremiumPUB(pub.Type);
		PopupManager.SpawnPopup(PopupType.BuyPUBConfirmPopup, pub, null);
		closeSelf();			
	}
	
	private void releaseMouseAbility(CEvent e) 
	{
		panelAbility.visible = false;
	}
	
	private void releaseMouseCharge(CEvent e) 
	{
		panelCharge.visible = false;
	}
	
	private void holdMouseAbility(CEvent e)
	{
		panelAbility.visible = true;
	}
	
	private void holdMouseCharge(CEvent e) 
	{
		panelCharge.visible = true;
	}
}
