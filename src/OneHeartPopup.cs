/*
 * Closes itself with the transitionOut animation on any button click.
 */
using UnityEngine;

public class OneHeartPopup : SwfPopup
{
    public OneHeartPopup() : base()
    {
    }

    protected override void handleClick(string buttonName)
    {
        this.closeSelf("transitionOut");
    }
}
