/*
 * Shows a scrollable list of incoming friend requests and lets the player accept them one at a
 * time or all at once. Each request either asks the player for an item or sends one. Start fetches
 * the list. setupMessage stores it, wires the scroll area's delegates populateValues and
 * itemCount, and starts one profile picture load per request. Every finished load and every list
 * change calls RefreshValues, so rows are redrawn from the current list. cachedItemCount must be
 * updated after each change to messageList, because the scroll area reads only that count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using pumpkin.events;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.utils;
using pumpkin.text;
using DG.Tweening;

public class MessageCenterPopup : SwfPopup
{
	/// <summary>
	/// Row count handed to the scroll area through itemCount, and reset to messageList.Count by
	/// every method that removes entries.
	/// </summary>
	private int cachedItemCount;
	private List<Request> messageList;
	/// <summary>
	/// Created on the first entry in setupMessage, so it stays null when the fetched list is empty.
	/// </summary>
	private Dictionary<Request, ProfilePicHolder> profilePics;
	/// <summary>
	/// Set when the popup starts closing, so a message list that arrives afterwards is ignored.
	/// </summary>
	private bool isClosing = false;
	
	/// <summary>
	/// Holds one request's profile picture, which stays null until the load calls back, and then
	/// notifies the popup.
	/// </summary>
	private class ProfilePicHolder 
	{
		public Action callback { get; set; }
		public Texture picture { get; set; }
		
		private void pictureLoaded(Texture picture)
		{
			this.picture = picture;
			if(this.callback != null)
				this.callback();
		}
		
		public void loadPicture(string socialId)
		{
			CYROTO.SocialHelper.GetProfilePictureBySocialId(socialId, this.pictureLoaded);
		}
	}
	
	/// <summary>
	/// Every labelled field needs a child named with the Shadow suffix, which receives the same
	/// text.
	/// </summary>
	private void setText(MovieClip item, string textFieldName, string value)
	{
		item.getChildByName<TextField>(textFieldName).text = value;
		//Add a shadow for the text.
		item.getChildByName<TextField>(textFieldName + "Shadow").text = value;
	}

	/// <summary>
	/// Scroll-area delegate that fills the row at index. Rows are reused, so the click listener is
	/// added only once, and userData is overwritten with the current index on each call.
	/// </summary>
	void populateValues(int index, MovieClip item)
    {
		if(!item.getChildByName<SWFButton>("buttonMC01").hasEventListener(MouseEvent.CLICK))
		{
        item.getChildByName<SWFButton>("buttonMC01").addEventListener(MouseEvent.CLICK, handleAcceptButton);
		}
		
		// The picture is drawn only once its load has finished. Until then pictureLoadComplete has
		// not yet triggered the refresh that draws it.
		if(profilePics != null && profilePics.ContainsKey(messageList[index]) && profilePics[messageList[index]].picture != null)
		{
			MovieClip frame = item.getChildByName<MovieClip>("pictureFrame");
			
			Sprite pictureHolder = frame.getChildByName<Sprite>("pictureHolder");
			
			// The holder sprite is created once per frame and then reused. Its graphics are
			// cleared before each draw so that reused rows do not stack images.
			if(pictureHolder == null)
			{
				pictureHolder = new Sprite();
				pictureHolder.name = "pictureHolder";			
				frame.addChild(pictureHolder);
				pictureHolder.x = -46f;
				pictureHolder.y = -32f;	
			}
						
			Texture picture = profilePics[messageList[index]].picture;
			
			pictureHolder.graphics.clear();	
			// Draws the whole texture (UV 0 to 1) scaled to 58 percent. For example, a 100x100
			// picture fills a 58x58 rect.
			pictureHolder.graphics.drawRectUV(picture, new Rect(0,0,1,1), new Rect(0,0, 0.58f * picture.width, 0.58f * picture.height));
		}


		//Friend data from scorecentre
		FriendData friendData = CYROTO.FriendStore.GetFriendDataBySocialId(messageList[index].fromSocialId);

		if (messageList [index].actionType == Request.RequestActionType.Ask) {
			item.gotoAndStop ("itemSend");
		} else {
			item.gotoAndStop ("itemAccept");
		}

        setText(item,"txtName", friendData != null ? friendData.Name : "Your Friend");
		// For example, an Ask request for a Heart reads "Asked a Heart". Every other action type
		// reads "Sent a ...".
		setText(item,"txtItemText", ((messageList [index].actionType == Request.RequestActionType.Ask) ? "Asked" : "Sent") + " a " + messageList [index].itemType.ToString ());
		setText(item.getChildByName<SWFButton>("buttonMC01").getChildByName<MovieClip>("textHolderMC01"), "txtSend", messageList [index].actionType == Request.RequestActionType.Ask ? "Send" : "Accept");
		// Lets handleAcceptButton find the request. The index matches the list only until the list
		// changes and the rows are refreshed.
		item.getChildByName<SWFButton>("buttonMC01").userData = index;
    }
    
    int itemCount()
    {
        return cachedItemCount;
    }
    
    protected override void Start ()
    {
        base.Start ();
        
        CYROTO.RequestCenter.GetMessage(setupMessage);
    }
    
    /// <summary>
    /// Ignores the result if the popup is already closing. The scroll area is configured before the
    /// picture loads start, so pictureLoadComplete always refreshes an initialised area.
    /// </summary>
    private void setupMessage(List<Request> messages)
    {
		if(isClosing)
			return;
		
        this.messageList = messages;
		cachedItemCount = messages.Count;
		
		gotoAndPlay("transitionScrollArea");

		SWFScrollArea scrollArea = GetScrollArea("scrollAreaMessageCenter01");

		scrollArea.popDelegate = this.populateValues;
		scrollArea.itemCount = this.itemCount;

        scrollArea.scrollType = SWFScrollArea.ScrollType.Vertical;
        scrollArea.prototypeName = "messageItem";
		scrollArea.Init();
		
        foreach(Request item in messages)
        {
			if(profilePics == null)
			{
				profilePics = new Dictionary<Request, ProfilePicHolder>();
			}

			ProfilePicHolder holder = new ProfilePicHolder();
			holder.callback = pictureLoadComplete;
			
			// Dictionary.Add throws if the same Request appears twice in the list.
			profilePics.Add(item, holder);
            
            holder.loadPicture(item.fromSocialId);
		}

		//Analytics
		FarmCubeAnalytics.getInstance().ViewMessage();
    }
    
    private void pictureLoadComplete()
    {
		GetScrollArea("scrollAreaMessageCenter01").RefreshValues(true);
    }
    
    public override void OnAndroidBack ()
    {
        this.isClosing = true;
        this.closeSelf("transitionOut");
    }

	/// <summary>
	/// buttonGreenCheck01 accepts everything. Send rows leave the list at once, before the server
	/// replies, while Ask rows stay until acceptRequestCallback reports success.
	/// </summary>
	protected override void handleClick(string buttonName)
    {
        if(buttonName.Equals("buttonCloseAll01"))
        {
			this.isClosing = true;
            closeSelf("transitionOut");
        }
		else if(buttonName.Equals("buttonGreenCheck01"))
		{
			List<Request> selectedSendRequests = (from m in messageList where m.actionType == Request.RequestActionType.Send select m).ToList();
			List<Request> selectedAskRequests = (from m in messageList where m.actionType == Request.RequestActionType.Ask select m).ToList();
			
			messageList.RemoveAll(request =>request.actionType == Request.RequestActionType.Send);
			cachedItemCount = messageList.Count;

			//Analytics
			FarmCubeAnalytics.getInstance().AcceptMessage(true);

			GetScrollArea("scrollAreaMessageCenter01").RefreshValues(true);
			// Ask requests are accepted only after the Send batch succeeds. A failed batch ends in
			// acceptRequestCallback(false), which leaves the Ask rows listed.
			if(selectedSendRequests != null && selectedSendRequests.Count > 0)//add sender id before accepting
			{
				CYROTO.RequestCenter.AcceptSendRequest(selectedSendRequests, 
			    	(bool result) => 
			   	 	{
						if(result)
						{
							//detect the number of heart
							int heartRequestCount = (from x in selectedSendRequests where x.itemType == Request.ItemType.Heart select x).Count();

							if(heartRequestCount > 0)
							{
								for(; heartRequestCount > 0; heartRequestCount--)
								{
								}
							}

							//give user the items
							giveItemsToUser(selectedSendRequests);	
						}

						//If there is an ask request, accept it too
						if(result && selectedAskRequests != null && selectedAskRequests.Count > 0)
						{
							//Analytics
							FarmCubeAnalytics.getInstance().ViralAction(Analytics.ViralActionType.Action_306_SendHeart);
							
							CYROTO.RequestCenter.AcceptAskRequest(selectedAskRequests, acceptRequestCallback);
						}
                    	else
						{
							acceptRequestCallback(false);
						}
			    	});
			}
			//If there is no send request, accept ask request
			else if(selectedAskRequests != null && selectedAskRequests.Count > 0)
			{
				//Analytics
				FarmCubeAnalytics.getInstance().ViralAction(Analytics.ViralActionType.Action_306_SendHeart);
				
				CYROTO.RequestCenter.AcceptAskRequest(selectedAskRequests, acceptRequestCallback);
			}
			
		}
    }

    /// <summary>
    /// On success, removes every Ask row still listed and refreshes the view. On failure, nothing
    /// changes.
    /// </summary>
    private void acceptRequestCallback(bool result)
    {
        if(result)
        {
           messageList.RemoveAll(request => request.actionType == Request.RequestActionType.Ask);
           cachedItemCount = messageList.Count;
           GetScrollArea("scrollAreaMessageCenter01").RefreshValues(true);
        }
    }

    //give user the items
    private void giveItemsToUser(List<Request> sendRequestList)
    {
        // Counts only Send requests for hearts. For example, three Send rows of which two are
        // Heart grant 2 hearts, and other item types grant nothing here.
        int heartRequestCount = ( from m in sendRequestList
                                   where m.actionType == Request.RequestActionType.Send && m.itemType == Request.ItemType.Heart
                                       select m).Count();
        if(heartRequestCount > 0)
        {
			UserItemHandler.GetInstance().Controller.AddHeart((uint)heartRequestCount);
        }
    }

	private void handleAcceptButton(CEvent e)
	{
		// The index comes from the button and is used immediately, before any server reply can
		// reorder the list.
		int index = (int) (e.currentTarget as SWFButton).userData;
		
        List<Request> selectedMessages = new List<Request>(){messageList[index]};
		
		//Analytics
		FarmCubeAnalytics.getInstance().AcceptMessage(false);
        
        //Send the accept request to the server
        if(messageList[index].actionType == Request.RequestActionType.Ask)
        {
            CYROTO.RequestCenter.AcceptAskRequest(selectedMessages, status =>
            {
                if(status)
                {
					//Analytics
					FarmCubeAnalytics.getInstance().ViralAction(Analytics.ViralActionType.Action_306_SendHeart);
					
                    // An Ask row is removed only after the server confirms it; rows accepted
                    // meanwhile move it, so it is looked up again.
                    int at = messageList.IndexOf(selectedMessages[0]);
                    if(at >= 0) removeAtIndexAndRefreshMessages(at);
                }
            });
        }
        else if(messageList[index].actionType == Request.RequestActionType.Send)
        {      
            //It's the same that if we selected all and accepted in the close all option
            CYROTO.RequestCenter.AcceptSendRequest(selectedMessages,status =>
            { 
			if(status) giveItemsToUser(selectedMessages);
            });
            // The row is removed right after the call rather than in its callback, so it
            // disappears whether or not the server accepts it.
            removeAtIndexAndRefreshMessages(index);
        }
	}
    
    /// <summary>
    /// Drops the picture entry together with the row. The index must be valid in the current
    /// messageList.
    /// </summary>
    private void removeAtIndexAndRefreshMessages(int index)
    {
        profilePics.Remove(messageList[index]);
        messageList.RemoveAt(index);
        cachedItemCount = messageList.Count;
        GetScrollArea("scrollAreaMessageCenter01").RefreshValues(true);
    }
}
