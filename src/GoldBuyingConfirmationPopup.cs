/*
 * Shows the gold amount given as param and closes on the green check button.
 */
using UnityEngine;
using System;
using pumpkin.display;
using pumpkin.events;

public class GoldBuyingConfirmationPopup : SwfPopup
{
	private int amoutOfPurchase;

	protected override void Start ()
	{
		base.Start ();
		// param must read as an integer, or Int32.Parse throws.
		amoutOfPurchase = Int32.Parse(param.ToString());

		setGoldAmountText(amoutOfPurchase);
	}

	private void setGoldAmountText (int number)
	{
		SetTextField("textGoldContainerAmount01.txtGoldAmount", number.ToString(), null);
	}

    protected override void handleClick(string buttonName)
    {
        // Every other button name is ignored.
        switch (buttonName) {

            case "buttonGreenCheck01":
                closeSelf("transitionOut", null);
                break;

            default:
                break;
        }
    }
}
