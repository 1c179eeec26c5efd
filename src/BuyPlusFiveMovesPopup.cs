/*
 * Both the Buy button and the gold shop's dismissal callback go through tryBuyMoves, which closes
 * the popup only when SpendGold succeeds. The back key and both close buttons share giveUp, so
 * each exit here sets one of the two return keys.
 */
using System.Collections.Generic;

/// <summary>
/// Offered when the moves run out: five more moves for gold (DID_BUY_MOVES = "true"), or giving up
/// (DID_LOSE = "true"). Too little gold opens the gold shop, and the buy is retried if gold was
/// bought there.
/// </summary>
public class BuyPlusFiveMovesPopup : SwfPopup
{
    /// <summary>
    /// Shown in InitPopup and charged in tryBuyMoves, so the price on screen is the one spent.
    /// </summary>
    private const int GOLD_COST = 9;

    protected override void InitPopup()
    {
        SetTextField("textHolderCost01.txtCost", GOLD_COST.ToString(), "Shadow");
        FarmSoundManager.Instance.Play(FCSoundEvent.FCSidePanelIn);
    }

    public override void OnAndroidBack()
    {
        giveUp();
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonBuy01":
                FarmCubeAnalytics.getInstance().SelectAddPlusFiveMoves(Analytics.ScreenType.GameScreen);
                // On false nothing was spent, and this popup stays open while the gold shop is
                // shown.
                if (!tryBuyMoves())
                {
                    PopupManager.SpawnPopup(PopupType.BuyGoldPopup, null, onBuyGoldDismissed);
                    FarmCubeAnalytics.getInstance().ViewThisScreenFrom(Analytics.ScreenType.GoldScreen, Analytics.ScreenType.GameScreen);
                }
                break;
            case "buttonCloseAll01":
            case "buttonClose":
                giveUp();
                break;
        }
    }

    private bool tryBuyMoves()
    {
        if (!GoldStore.SpendGold(GOLD_COST))
        {
            return false;
        }

        GoldStore.GoldSyncController.reportBuyInGameBooster(new string[] { "plus_five_moves" });
        returnData["DID_BUY_MOVES"] = "true";
        closeSelf("transitionOut");
        return true;
    }

    private void onBuyGoldDismissed(SwfPopup popup, Dictionary<string, string> goldData)
    {
        // The shop leaves "0" unless a purchase landed; the retry runs once, and if gold still
        // falls short this popup just stays open.
        if (goldData.ContainsKey("GOLD_PURCHASED") && goldData["GOLD_PURCHASED"] != "0")
        {
            tryBuyMoves();
        }
    }

    private void giveUp()
    {
        FarmSoundManager.Instance.Play(FCSoundEvent.FCSidePanelOut);
        returnData["DID_LOSE"] = "true";
        closeSelf("transitionOut");
    }
}
