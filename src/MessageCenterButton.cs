/*
 * Shows the player's message count on a SWF button and opens the message center popup when the
 * button is clicked. Start writes 0 first, then asks CYROTO for the real count only when the
 * player is logged in with a valid session.
 */
using UnityEngine;
using pumpkin.display;

public class MessageCenterButton : SwfScreen
{
    void setMsgCountText(string number)
    {
        SetTextField("goldCounterTextHolder.txtMailCounter", number, "Shadow");
    }

    public void refreshCurrentMessageCount()
    {
        if (CYROTO.IsLoggedInWithValidSession)
        {
            // The label keeps its current value until this callback supplies the count.
            CYROTO.RequestCenter.GetMessageCount(count =>
            {
                setMsgCountText(count.ToString());
            });
        }
    }

    protected override void Start()
    {
        base.Start();

        setMsgCountText("0");
        refreshCurrentMessageCount();
    }

    protected override void handleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "buttonInvisible01":

                FarmSoundManager.Instance.Play("FCSidePanelIn".GetHashCode());
                PopupManager.SpawnPopup(PopupType.MessageCenterPopup);

                break;
        }
    }



}
