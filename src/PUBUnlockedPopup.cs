/*
 * Shows a popup announcing a newly unlocked PUB, taken from the popup parameter. InitPopup sets
 * the artwork and icon frames, fills the text fields and wires the info buttons, then records the
 * unlock level and type in returnData as strings. setMovieClipForEachPanel must run before
 * setupButton, because the button handlers toggle the bubble fields it assigns. Info bubbles
 * appear only while their button is pressed, and the OK button closes the popup.
 */
using System;

using pumpkin.display;

using pumpkin.swf;

using pumpkin.events;

public class PUBUnlockedPopup : SwfPopup
{
    // button
    private SWFButton infoCharge, infoAbility;

    // each panel
    private MovieClip panelCharge, panelAbility, chargeIcon, abilityIcon;


    protected override void InitPopup()
    {
        // The popup parameter must be a PUB; any other type makes this cast throw
        // InvalidCastException.
        PUB pub = (PUB)param;

        setMovieClipForEachPanel(pub);

        setTextForAllFields(pub);

        setupButton();

        returnData.Add("unlockedAtLevel", pub.UnlockedAtLevel.ToString());

        returnData.Add("PUBType", pub.Type.ToString());
    }

    private void setMovieClipForEachPanel(PUB pub)
    {
        GetMovieClip("pubCGI01").gotoAndStop(pub.GetFrameLabel(-1));

        panelCharge = GetMovieClip("unlockInfoPanel01").getChildByName("infoBubbleContainerCharge01").getChildByName("infoBubbleCharge01") as MovieClip;
        // Both bubbles start hidden and become visible only while their matching info button is
        // held.
        panelCharge.visible = false;

        panelAbility = GetMovieClip("unlockInfoPanel01").getChildByName("infoBubbleContainerAbility01").getChildByName("infoBubbleAbilty01") as MovieClip;
        panelAbility.visible = false;

        chargeIcon = GetMovieClip("unlockInfoPanel01").getChildByName("chargeIcon01") as MovieClip;
        chargeIcon.gotoAndStop(pub.ChargeIcon);

        abilityIcon = GetMovieClip("unlockInfoPanel01").getChildByName("abiltyIcon01") as MovieClip;
        // The frame label is built from the type, so the icon clip needs a frame named
        // "abilityIcon_" followed by the Type string for each PUB type.
        abilityIcon.gotoAndStop("abilityIcon_" + pub.Type);
    }

    private void setTextForAllFields(PUB pub)
    {
        SetTextField("textContainerPubHeadline01.txtPubName", pub.Name, "Shadow");

        SetTextField("textContainerUnlock01.txtUnlock", "You unlocked", "Shadow");

        SetTextField("unlockInfoPanel01.infoBubbleContainerAbility01.infoBubbleAbilty01.txtAbilty", pub.ShortAbilityText, null);

        SetTextField("unlockInfoPanel01.infoBubbleContainerCharge01.infoBubbleCharge01.txtCharge", pub.ShortChargeText, null);
    }

    private void setupButton()
    {
        infoAbility = GetButton("unlockInfoPanel01.buttonInfoAbility");
        infoCharge = GetButton("unlockInfoPanel01.buttonInfoCharge");

        infoAbility.addEventListener(MouseEvent.MOUSE_DOWN, holdMouseAbility);
        infoCharge.addEventListener(MouseEvent.MOUSE_DOWN, holdMouseCharge);

        infoAbility.addEventListener(MouseEvent.MOUSE_UP, releaseMouseAbility);
        infoCharge.addEventListener(MouseEvent.MOUSE_UP, releaseMouseCharge);

        // Hiding on MOUSE_LEAVE as well keeps a bubble from staying visible when the pointer
        // slides off the button before release.
        infoAbility.addEventListener(MouseEvent.MOUSE_LEAVE, releaseMouseAbility);
        infoCharge.addEventListener(MouseEvent.MOUSE_LEAVE, releaseMouseCharge);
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


    protected override void Start()
    {
        base.Start();

        
    }

	protected override void handleClick(string buttonName)
	{
        switch (buttonName)
        {
            
            // close button of popup
            case "buttonOk01":
                {
                    // Closes with the "transitionOut" animation label and no extra data.
                    closeSelf("transitionOut", null);
                    break;
                }            
            
            case "buttonInfoAbility":
            {
                // Clicks on the info buttons do nothing here; their bubbles are driven by the
                // press and release listeners set in setupButton.
                break;
            }           
            
            case "buttonInfoCharge":
            {
                break;
            }
        }    
    }
}
