/*
 * Shows a one-time notice that closes on any button click; InitPopup does nothing, and the
 * lifecycle overrides only call the base methods.
 */
using UnityEngine;


public class PUBFirstTimePopup : SwfPopup
{
    // Private/Protected Methods --------------------------------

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
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonOk01":
                break;

            case "buttonXcloseMiniAll01":
                
                break;
            default: break;
        }
        // Both named cases only break, so every click, known or not, reaches this close.
        closeSelf();
    }
}
