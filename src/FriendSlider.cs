/*
 * Builds a horizontal scrolling strip of player entries for one level inside a popup. With a valid
 * session it ranks the local player's and friends' scores for that level from high to low, then
 * tops the strip up to fifteen entries with invitable friends taken from a random starting point.
 * The scroll area asks getFriendItemCount for its length and friendItemPopDelegate to fill each
 * clip: ranked items come first, then invitables, so an index past the ranked count maps into
 * randomFriends. Each item loads its picture asynchronously and then calls onPictureLoaded, which
 * refreshes the whole strip. DidBecomeDeactive drops every list so the next activation rebuilds
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.geom;


public class FriendSlider
{
	/// <summary>
	/// Runs the invitable entries' picture downloads as coroutines and registers their invite
	/// buttons.
	/// </summary>
	private SwfPopup popup;
	private MovieClip friendSlider;
	/// <summary>
	/// Null until the first activation with a valid session, which is why DidBecomeDeactive and
	/// onPictureLoaded check it.
	/// </summary>
	private SWFScrollArea scrollArea;
	
	private int levelNumber;
	/// <summary>
	/// Fetched only while null, so clearing it on deactivation forces a fresh fetch on the next
	/// activation.
	/// </summary>
	private FriendDataList friendList;
	private InvitableFriendList invitableFriendList;
	/// <summary>
	/// Kept sorted from highest to lowest score; null means no ranked entries yet.
	/// </summary>
	private List<FriendScoreItemData> friendScoreItems;
	/// <summary>
	/// Invitable entries shown after the ranked ones; an entry's position here is stored in its
	/// invite button's userData.
	/// </summary>
	private List<FriendScoreItemData> randomFriends;
		
	public FriendSlider (SwfPopup popup, MovieClip friendSlider, int levelNumber)
	{
		this.popup = popup;
		this.friendSlider = friendSlider;
		this.levelNumber = levelNumber;
		
		
		// The constructor activates at once, so the slider is shown and filled as soon as it is
		// created.
		DidBecomeActive();
	}
	
	public void DidBecomeActive()
	{
		friendSlider.visible = true;
		if (CYROTO.IsLoggedInWithValidSession) {
			friendSlider.gotoAndStop("isConnected");
			scrollArea = friendSlider.getChildByName("scrollAreaFriends01") as SWFScrollArea;
			// The delegate, item count, scroll type and prototype are all set before Init, and the
			// lists are built before RefreshValues, so the first fill already sees the data.
			scrollArea.popDelegate = new SWFScrollArea.PopulateValues(friendItemPopDelegate);
			scrollArea.scrollType = SWFScrollArea.ScrollType.Horizontal;
			// This assigns the method itself, so the count is read whenever the scroll area asks
			// rather than fixed here.
			scrollArea.itemCount = getFriendItemCount;
			scrollArea.prototypeName = "item1";
			scrollArea.Init();
			setUpFriendInformation();
			scrollArea.RefreshValues(true);
		} else {
			// Without a valid session only the frame changes; scrollArea and the lists stay as
			// they were.
			friendSlider.gotoAndStop("isNotConnected");
		}
		
	}
	
	public void DidBecomeDeactive()
	{
		// setUpFriendInformation appends to friendScoreItems and fetches lists only while null, so
		// without this clearing a second activation would repeat every ranked entry.
		randomFriends = null;
		friendScoreItems = null;
		friendSlider.visible = false;
		friendList = null;
		invitableFriendList = null;
		if (scrollArea != null) {
			scrollArea.Clear();
		}
	}
	
	/// <summary>
	/// Returns true only for names containing "buttonInvite". Example: a click on "buttonInvite3"
	/// finds that clip, reads userData 3 and invites randomFriends[3], whose SocialId holds its
	/// invitation id.
	/// </summary>
	public bool HandleClick (string buttonName)
	{
		if (buttonName.Contains("buttonInvite"))
		{
			SWFButton button = getInviteButton(buttonName) as SWFButton;
			string[] invites = {getInvitableSocialID((int)button.userData)};
			CYROTO.SocialHelper.Invite("Hey! You should Play Farm Cubes!", invites, onInvitedFriends, "Invite your friends to play Farm Cubes");
			return true;
		}

		return false;
	}
	
	//============================================
	// FRIEND FIELD
	//============================================
	private void setUpFriendInformation ()
	{
		
		// Builds the ranked list from the player's own entry and friends' scores for this level,
		// each inserted in sorted position, then fills randomFriends with invitables.
		FriendScoreList friendScores = CYROTO.FriendStore.GetFriendScoreList();
		Debug.Log("Prototype Dimentions: " + scrollArea.prototypeBounds.rect.width + " x " + scrollArea.prototypeBounds.rect.height);
		// The player's own entry uses the saved high score for this level and joins the ranking
		// only when that score is above zero.
		FriendScoreItemData userData = new FriendScoreItemData(CYROTO.SocialHelper.SocialUserId, UserProgressHandler.GetInstance().Controller.GetLevelHighScore(levelNumber), scrollArea.prototypeBounds.rect.width, scrollArea.prototypeBounds.rect.height);
		
		if (friendList == null) {
			friendList = CYROTO.FriendStore.GetFriendList();
		}
		
		if (userData.Score > 0) {
			insertFriendScoreItem(userData);
		}

		// Looks up the score group for this level; with no group for this level no friend is
		// ranked.
		if (friendScores.Count != 0 && friendScores.Find (f => f.LevelId == levelNumber) != null) {
			List<FriendScore> list = friendScores.Find (f => f.LevelId == levelNumber).FriendScoreList;
						
			foreach (FriendScore friendScore in list) {
				FriendData friend = friendList.Find (f => f.SocialId == friendScore.SocialId);
				
				// Friends with no score on this level, and scores of players no longer in the friend
				// list, are left out of the ranking.
				if (friend != null && friendScore.Score > 0) {
					FriendScoreItemData friendItem = new FriendScoreItemData(friendScore.SocialId, friend.Name, friendScore.Score, onPictureLoaded, scrollArea.prototypeBounds.width, scrollArea.prototypeBounds.height);
					insertFriendScoreItem(friendItem);
				}
				
			}
		}
		
		if (invitableFriendList == null) {
			invitableFriendList = CYROTO.FriendStore.GetInvitableFriendList();
		}
		
		int numberOfRandomFriends = 0;
		
		// Worked example: 4 scored items give 15 - 4 = 11 invite slots; no scored items give 15;
		// 15 or more scored items give none.
		numberOfRandomFriends = friendScoreItems != null && friendScoreItems.Count != 0 ? System.Math.Max(0, 15 - friendScoreItems.Count) : 15;
		
		if (numberOfRandomFriends > 0) {
			// A new list is created before the null check, so with no invitable list randomFriends
			// is empty rather than null and adds no items.
			randomFriends = new List<FriendScoreItemData>();
			
			if (invitableFriendList == null) {
				return;
			}
			// Walks the invitable list from a random start and wraps around, so each invitable
			// appears at most once. Example: 5 invitables, start 3, 11 slots gives indices 3, 4,
			// 0, 1, 2, then i reaches 5 and the method returns. With an empty list the first check
			// returns before the modulo is reached.
			int start = Random.Range(0, invitableFriendList.Count);
			for (int i = 0; i < numberOfRandomFriends; i++) {
				if (i >= invitableFriendList.Count) {
					return;
				}
				InvitableFriendData data = invitableFriendList[(start + i) % invitableFriendList.Count];
				FriendScoreItemData newFriend = new FriendScoreItemData(data.InvitationId, data.Name, data.ProfilePictureUrl, popup, onPictureLoaded, scrollArea.prototypeBounds.width, scrollArea.prototypeBounds.height);
				randomFriends.Add (newFriend);
			}
		}
	}
	
	private void onInvitedFriends (bool success, string requestId, string[] friendIds)
	{
		
	}
	
	/// <summary>
	/// index is a position in randomFriends, as stored in the invite button's userData by
	/// friendItemPopDelegate.
	/// </summary>
	private string getInvitableSocialID (int index)
	{
		return randomFriends[index].SocialId;
	}
	
	
	/// <summary>
	/// Inserts before the first item with a strictly lower score, so equal scores keep arrival
	/// order. Example: with [900, 500, 500], a new 500 goes to the end and a new 700 to position 1.
	/// </summary>
	private void insertFriendScoreItem (FriendScoreItemData item)
	{
		if (friendScoreItems == null) {
			friendScoreItems = new List<FriendScoreItemData>();
			friendScoreItems.Add(item);
		} else {
			for (int i = 0; i < friendScoreItems.Count; i++) {
				if (friendScoreItems[i].Score < item.Score) {
					friendScoreItems.Insert(i, item);
					return;
				}
			}
			friendScoreItems.Add(item);
		}
		
	}
	
	/// <summary>
	/// One strip entry. Every property setter invokes Callback. The constructors cover a friend
	/// with a score, an invitable friend whose picture comes from a URL, and the player's own
	/// entry.
	/// </summary>
	private class FriendScoreItemData
	{
		private static Dictionary<Texture2D, Material> matTex2dLookup = new Dictionary<Texture2D, Material>();
		
		private string socialId;
		public string SocialId {
			get { return socialId; }
			set { 
				socialId = value;
				if (Callback != null) {
					Callback();
				}
			}
		}
		
		private string name;
		public string Name {
			get { return name; }
			set { 
				name = value;
				if (Callback != null) {
					Callback();
				}
			}
		}
		private int score;
		public int Score {
			get { return score; }
			set { 
				score = value;
				if (Callback != null) {
					Callback();
				}
			}
		}
		private Texture2D picture;
		public Texture2D Picture {
			get { return picture; }
			set { 
				picture = value;
				if (Callback != null) {
					Callback();
				}
			}
		}
		
		
		private float displayWidth;
		public float DisplayWidth {
			get {
				return displayWidth;
			}
			set {
				displayWidth = value;
				if (Callback != null) {
					Callback();
				}	
			}
		}
		
		private float displayHeight;
		public float DisplayHeight {
			get {
				return displayHeight;
			}
			set {
				displayHeight = value;
				if (Callback != null) {
					Callback();
				}	
			}
		}
		
		/// <summary>
		/// Called after any property is set and when a picture arrives; the slider passes
		/// onPictureLoaded. The player's own entry leaves it null, so its picture arrival does not
		/// refresh the strip by itself.
		/// </summary>
		public System.Action Callback;
		
		/**
		convert Facebook profile picture's Texture2D to Material to be used as MovieClip's mainTex. 
		This function maintain a Dictionary of Texture2D to Material 
		such that for the same Texture2D object, only one Material will be created.
		Calling this function repetitively will not have any effect other than returning the correspond Material object.
		*/
		private static Material getMaterialFromFBPicture (Texture2D picture)
		{
			Material material;
			
			if (matTex2dLookup.ContainsKey (picture)) {
				material = matTex2dLookup[picture];
			} else {
				// create new material
				material = new Material (Shader.Find ("Transparent/DiffuseDoubeSided_Old"));
				material.mainTexture = picture;
				
				// cache for future use
				matTex2dLookup.Add (picture, material);
			}
			
			return material;
		}
		
		/// <summary>
		/// Picture must be non-null; both callers check this first. The whole texture is drawn into
		/// 65% of the width and 50% of the height, so bounds of 200 x 300 give a 130 x 150 picture.
		/// </summary>
		public void DrawProfilePicture(pumpkin.display.Sprite profilePicArea)
		{
			profilePicArea.graphics.clear();
			Debug.Log("Picture Dimentions: " + Picture.width + " x " + Picture.height);
			Debug.Log("Area Dimentions: " + displayWidth + " x " + displayHeight);
			profilePicArea.graphics.drawRectUV(Picture, new Rect(0,0,1,1), new Rect(0, 0, displayWidth * 0.65f, displayHeight * 0.5f));
		}
		
		/// <summary>
		/// Names over 10 characters are cut to their first word, and if that word is still over 10,
		/// to the first 10 characters. Example: "abcd efghi jkl" becomes "abcd"; "abcdefghijkl mn"
		/// becomes "abcdefghij".
		/// </summary>
		private string formatName (string name)
		{
			if (name == null) {
				return string.Empty;
			}
			string formattedName = name;
			
			if (name.Length > 10) {
				int firstSpace = name.IndexOf(" ");
				formattedName = firstSpace >= 0 ? name.Substring(0, firstSpace) : name;
				
				if (formattedName.Length > 10) {
					formattedName = name.Substring(0, 10);
				}
				
			}
			
			return formattedName;
		}
		
		private void onGetPicture (Texture picture)
		{
			// Sets the field directly and invokes Callback once itself, so each arriving picture
			// triggers one refresh.
			this.picture = (Texture2D)picture;
			if (Callback != null) {
				Callback ();
			}
		}
		
		
		
		/**
		Loads the profile picture from the given url.
		*/
		private IEnumerator loadPictureRoutine (string url)
		{
			WWW link = new WWW (url);
			
			yield return link;
			
			// On a download error the picture stays null, so the entry keeps the default picture
			// and its invite button stays hidden.
			if (link.error != null) {
				Debug.LogWarning ("WWW error: " + link.error);
			} else {
				if (link.isDone) {
					onGetPicture (link.texture);
				}
				
			}
			
		}
		
		/// <summary>
		/// Fields are set directly so Callback does not fire during construction; the picture is
		/// requested by social id and arrives through onGetPicture.
		/// </summary>
		public FriendScoreItemData (string socialId, string name, int score, System.Action callback, float displayWidth, float displayHeight)
		{
			this.socialId = socialId;
			this.name = formatName(name);
			this.score = score;
			this.picture = null;
			
			this.Callback = callback;
			this.displayWidth = displayWidth;
			this.displayHeight = displayHeight;
			CYROTO.SocialHelper.GetProfilePictureBySocialId (socialId, onGetPicture);
		}
		
		/// <summary>
		/// The score stays zero. Unity does not start coroutines on an inactive GameObject, so the
		/// download starts only when the popup is present and active; otherwise the entry keeps no
		/// picture.
		/// </summary>
		public FriendScoreItemData (string invitaionId, string name, string imageUrl, MonoBehaviour popup, System.Action callback, float displayWidth, float displayHeight)
		{
			socialId = invitaionId;
			this.name = formatName(name);
			Callback = callback;
			this.displayWidth = displayWidth;
			this.displayHeight = displayHeight;
			if (popup != null && popup.gameObject.activeSelf)
				popup.StartCoroutine (loadPictureRoutine (imageUrl));
		}
		
		/// <summary>
		/// The player's own entry, named "YOU"; Callback is not set here.
		/// </summary>
		public FriendScoreItemData (string socialId, int score, float displayWidth, float displayHeight)
		{
			this.socialId = socialId;
			this.name = "YOU";
			this.score = score;
			this.picture = null;
			
			this.displayWidth = displayWidth;
			this.displayHeight = displayHeight;
			CYROTO.SocialHelper.GetProfilePictureBySocialId (socialId, onGetPicture);
		}
		
		
		
	}
	
	/// <summary>
	/// Every loaded picture refreshes the whole strip, so each visible clip is filled again on each
	/// arrival.
	/// </summary>
	private void onPictureLoaded() {
		if (scrollArea != null) {
			scrollArea.RefreshValues(true);
		}
	}
	
	private string getName (string socialId, FriendDataList list)
	{
		foreach (FriendData friend in list) {
			if (friend.SocialId == socialId) {
				return friend.Name;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Fills the clip at position id. Ids below the ranked count show a 1-based rank, name and
	/// score. Later ids show randomFriends[id - rankedCount]: with 4 ranked items, id 6 shows
	/// randomFriends[2] and names its button "buttonInvite2".
	/// </summary>
	private void friendItemPopDelegate (int id, MovieClip friendItem)
	{
		MovieClip polaroidFriend = friendItem.getChildByName("poloaroidOneFriend01") as MovieClip;
		
		TextField txtRank = polaroidFriend.getChildByName("txtRank") as TextField;
		TextField txtRankShadow = polaroidFriend.getChildByName("txtRankShadow") as TextField;
		
		
		MovieClip bgForRank = polaroidFriend.getChildByName("bgForRank") as MovieClip;
		
		TextField txtName = polaroidFriend.getChildByName("txtName") as TextField;
		TextField txtScore = polaroidFriend.getChildByName("txtScore") as TextField;
		MovieClip profilePicture = polaroidFriend.getChildByName("profilePicture") as MovieClip;
		TextField txtInvite = polaroidFriend.getChildByName("txtInvite") as TextField;
		MovieClip buttonInvite = getInviteButton(polaroidFriend);
		
		DisplayObject defaultPic = profilePicture.getChildAt(0);
		
		// The drawing sprite is created once per clip and found by name later, so repeated fills
		// draw into the same sprite.
		pumpkin.display.Sprite profilePicArea = profilePicture.getChildByName("profilePicArea") as pumpkin.display.Sprite;
		if (profilePicArea == null) {
			profilePicArea = new pumpkin.display.Sprite();
			profilePicArea.name = "profilePicArea";
			profilePicture.addChild(profilePicArea);
		}
			
		if (friendScoreItems == null || id >= friendScoreItems.Count) {
			if (randomFriends == null) {
				return;
			}
			int friendScoreLength = 0;
			if (friendScoreItems != null) {
				friendScoreLength = friendScoreItems.Count;
			}
			int index = id - friendScoreLength;
			FriendScoreItemData item = randomFriends[index];
			txtRank.text = string.Empty;
			txtRankShadow.text = string.Empty;
			txtName.text = item.Name;
			txtScore.text = string.Empty;

			if (item.Picture != null) {
				bgForRank.visible = false;
				txtInvite.visible = true;
				buttonInvite.visible = true;
				// The renamed button is what HandleClick looks up by exact name. The lookup by
				// polaroid matches with Contains, so it still finds a button already renamed by an
				// earlier fill.
				buttonInvite.name = "buttonInvite" + index;
				buttonInvite.userData = index;
				// Items are populated again on every refresh (each loaded picture asks one), so the
				// click is registered once, not once a refresh, which would invite once a refresh.
				if (!buttonInvite.hasEventListener(MouseEvent.CLICK))
					popup.registerButtonManually(buttonInvite as SWFButton);
				
				item.DrawProfilePicture(profilePicArea);
				defaultPic.visible = false;
			} else {
				// A reused clip may still show the previous entry's picture, rank background and
				// invite button.
				bgForRank.visible = false;
				buttonInvite.visible = false;
				profilePicArea.graphics.clear();
				defaultPic.visible = true;
			}
		} else {
			// Ranks are 1-based: id 0 shows "1".
			txtRank.text = (id + 1).ToString();
			txtRankShadow.text = (id + 1).ToString();
			txtName.text = friendScoreItems[id].Name;
			txtScore.text = friendScoreItems[id].Score.ToString();

			if (friendScoreItems[id].Picture != null) {
				bgForRank.visible = true;
				txtInvite.visible = false;
				buttonInvite.visible = false;
				friendScoreItems[id].DrawProfilePicture(profilePicArea);
				defaultPic.visible = false;
			} else {
				bgForRank.visible = true;
				txtInvite.visible = false;
				buttonInvite.visible = false;
				profilePicArea.graphics.clear();
				defaultPic.visible = true;
			}
		}
	}

	/// <summary>
	/// Returns the first child whose name contains "buttonInvite", matching both the template name
	/// and an indexed name such as "buttonInvite2"; null when there is none.
	/// </summary>
	private MovieClip getInviteButton (MovieClip polaroid) {
			
		for (int i = 0; i < polaroid.numChildren; i++) {
			DisplayObject child = polaroid.getChildAt(i);
			if (child.name.Contains("buttonInvite")) {
				return child as MovieClip;
			}
		}
		return null;
	}

	/// <summary>
	/// Searches every child whose name contains "ScrollItem" for a button with exactly this name;
	/// null when none matches.
	/// </summary>
	private MovieClip getInviteButton (string buttonName) {
		
		for (int i = 0; i < scrollArea.numChildren; i++) {
			MovieClip item = scrollArea.getChildAt(i) as MovieClip;
			if (item.name.Contains("ScrollItem")) {
				MovieClip polaroid = item.getChildByName("poloaroidOneFriend01") as MovieClip;
				for (int j = 0; j < polaroid.numChildren; j++) {
					DisplayObject child = polaroid.getChildAt(j);
					if (child.name == buttonName) {
						return child as MovieClip;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Ranked entries plus invitables; a null list counts as zero.
	/// </summary>
	private int getFriendItemCount()
	{
		int count = 0;
		if (friendScoreItems != null) {
			count += friendScoreItems.Count;
		}
		
		if (randomFriends != null) {
			count += randomFriends.Count;
		}
		
		return count;
		
	}
	
}
