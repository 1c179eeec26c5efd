/*
 * Offers to cover a soft-currency shortfall with gold. InitPopup parses the shortfall from the
 * popup parameter, derives the gold price and shows both amounts; the buy button spends that gold
 * and credits the soft currency, or, when spending fails, opens the gold store and retries after a
 * gold purchase. Success is reported to the caller as SoftCurrency_Purchased "true".
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MissingSoftCurrencyPopup : SwfPopup
{
    private int extraSoftCurrencyNeeded;
    /// <summary>
    /// Soft currency per gold coin; the divisor in calculateGoldAmountNeeded.
    /// </summary>
    private int conversionFactor = 200;
    /// <summary>
    /// Written by calculateGoldAmountNeeded and spent by both buy paths.
    /// </summary>
    private int goldAmount;
    public MissingSoftCurrencyPopup()
        : base()
    {
    }

    private void setMissingAmountText(int amount)
    {
        SetTextField("textContainerMissingSCAmount01.txtMissingSCAmount", amount.ToString(), "Shadow");
    }

    private void setGoldAmountText(int amount)
    {
        SetTextField("textContainerGoldAmount01.txtGoldAmount", amount.ToString(), "Shadow");
    }

    void onBuyGoldDismissed(SwfPopup popup, Dictionary<string, string> returnData)
    {
        // Runs when the gold store closes; a GOLD_PURCHASED value other than "0" triggers one more
        // spend attempt, and the popup closes only if both the spend and the purchase succeed.
        if (returnData.ContainsKey("GOLD_PURCHASED") && returnData["GOLD_PURCHASED"] != "0")
        {
            if (CYROTO.GoldStore.SpendGold(goldAmount))
            {               
                if(FarmCubes.getInstance().SoftCurrencyController.Purchase(extraSoftCurrencyNeeded))
                {
                    this.returnData.Add("SoftCurrency_Purchased", "true");
                    this.closeSelf("transitionOut");
                }
            }
        }
    }

    //200 soft currency = 1 gold
    private int calculateGoldAmountNeeded(int softCurrencyAmount)
    {
        // Rounds up so partial gold is charged in full: 450 soft currency gives 2.25, so 3 gold.
        double tempGoldAmount = (double)softCurrencyAmount / (double)conversionFactor;
        return goldAmount = (int)Math.Ceiling(tempGoldAmount);
    }

    public override void DidBecomeActive()
    {
        base.DidBecomeActive();
    }

    public override void DidBecomeDeactive()
    {
        base.DidBecomeDeactive();
    }

    protected override void InitPopup()
    {
		// int.Parse throws if the parameter's text is not an integer.
		extraSoftCurrencyNeeded =  int.Parse(param.ToString());
        setGoldAmountText(calculateGoldAmountNeeded(extraSoftCurrencyNeeded)); 
        setMissingAmountText(extraSoftCurrencyNeeded);
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonBackAll01":
                this.closeSelf("transitionOut");
            break;
            
            case "buttonBuy01":
                if(CYROTO.GoldStore.SpendGold(goldAmount))
                {
                    FarmCubes.getInstance().SoftCurrencyController.Purchase(extraSoftCurrencyNeeded);
                    // Reported as "magic_bean_" plus the gold spent, e.g. "magic_bean_3".
                    CYROTO.GoldStore.GoldSyncController.reportBuyInGameBooster(new string[] {"magic_bean_"  + goldAmount.ToString()});
                    returnData.Add("SoftCurrency_Purchased", "true");
                    this.closeSelf("transitionOut");
                }
                else
                {
                    PopupManager.SpawnPopup(PopupType.BuyGoldPopup, null, onBuyGoldDismissed);
                }
            break;
            
        }
    }
}
