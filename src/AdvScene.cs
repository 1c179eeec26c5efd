/*
 * Runs a vertically scrolling level map. Init gathers the level buttons under each "ChapterN"
 * child, sorts them by the number in their names, and sets their labels, stars and enabled state
 * from saved progress, noting the last two unlocked levels. Update shows the heart count and
 * refill countdown; once the stage is normal, it scrolls the camera by drag with inertia kept
 * inside MapFrame and hands input to the level buttons. A tap on an enabled level spends a heart
 * and loads the game scene. After a level was just passed, a coroutine first walks the player
 * indicator to the newest unlocked level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AdvScene : M3BaseScene {
	/// <summary>
	/// Update handles input only in STAGE_NORMAL; the other non-zero stages have empty branches
	/// there.
	/// </summary>
	private const uint STAGE_NOT_READY = 0;
	private const uint STAGE_NORMAL = 1;
	private const uint STAGE_UNLOCKING_LEVEL = 2;
	private const uint STAGE_UNLOCKING_CHAPTER = 3;
	private const uint STAGE_WORLD_TRANSITION = 4;

	private List<M3LevelButton> levelButtonList;
	private M3LevelButton currentLevel;
	private M3LevelButton prevLevel;
	private Transform userIndicator ;
	private Transform sunray;
	public Transform UserIndPrefab;
	public Transform FriendIndPrefab;
	public Transform Sunray;
	private Transform focusTarget;
	public float IndicatorMovingTime;
	public float MoveFriction;
	public MapFrame MapFrame;

	private uint stageScene = STAGE_NOT_READY;
	private int lastUnlockedLevel;
	private int prevUnlockLevel;

	private ChapterData currentChapter;
	private ChapterData lastLevelChapter;
	private Transform unlockingChapter;

	public M3Button ButtonGoForth;
	public M3Button ButtonGoBack;

	public GUIText HpText;

	private Vector3 halfScreen;
	/// <summary>
	/// Drag velocity in world units per second; startMoveVelocity keeps the value set at the last
	/// drag frame or bounce, for the inertia formula.
	/// </summary>
	private float startMoveVelocity = 0.0f;
	private float moveVelocity = 0.0f;
	/// <summary>
	/// Cleared once a drag gets fast enough, so releasing after a scroll does not pick a level.
	/// </summary>
	private bool validClick = false;
	/// <summary>
	/// Counts slow drag frames in which the previous velocity was kept, at most 5, reset on
	/// release.
	/// </summary>
	private int dragStopCount = 0;
	/// <summary>
	/// Vector2.zero here means no drag is in progress.
	/// </summary>
	private Vector2 oldScreenInput;
	
	private UserProgressController userDataController;

	public void Start(){
	}

	public override void Init (string param = null) {
		base.Init (null);
		initialize ();
	}

	private void initialize() {
		userDataController 			= UserProgressHandler.GetInstance().Controller;
		levelButtonList 			= new List<M3LevelButton>();

		// setup levels
		for(int chapterId = 1; chapterId <= LevelDataManager.ChapterCount; chapterId++) {
			Transform chapter = transform.FindChild("Chapter"+chapterId);
			if(chapter != null) {
				// Sorts numerically, so "Level10" comes after "Level9"; int.Parse throws if a name
				// has anything other than "Level" and digits.
				M3LevelButton[] levelButtons = transform.FindChild("Chapter"+chapterId).GetComponentsInChildren<M3LevelButton>();
				// sort based on order of level id
				Array.Sort<M3LevelButton>(levelButtons, 
																 (first, second) => int.Parse(first.name.Replace("Level", string.Empty))-int.Parse(second.name.Replace("Level", string.Empty)));
				foreach(M3LevelButton levelButton in levelButtons) {
					int levelId = Convert.ToInt32(levelButton.name.Replace("Level", string.Empty));
					bool isUnlocked = userDataController.IsNodeUnlocked(levelId);
										
					// assign correct text label
					TextCtrl textCtrl	= levelButton.transform.FindChild("Anim/Text").GetComponent<TextCtrl>();
					textCtrl.Text = levelId.ToString ();
					
					levelButton.Initialize();
					
					// assign star for that level
					int star = userDataController.GetLevelStar(levelId);
					
					levelButton.SetStar(star);
					// Buttons are visited in ascending order, so after the loop lastUnlockedLevel
					// is the highest unlocked id and prevUnlockLevel the unlocked one before it,
					// e.g. unlocked 1, 2, 3 gives 3 and 2.
					if(!isUnlocked) {
						levelButton.SetEnable(false);
					}
					else {
						levelButton.SetEnable(true);
						prevUnlockLevel 	= lastUnlockedLevel;
						lastUnlockedLevel	= levelId;
					}
					
					levelButtonList.Add(levelButton);
				}
			}
		}
		// The indicator is created only once and parented to the scene.
		if (userIndicator == null && UserIndPrefab != null) {
			userIndicator = Instantiate(UserIndPrefab, Vector3.zero, Quaternion.identity) as Transform;
			userIndicator.parent = transform;
		}
		// The flag is cleared first so the unlock animation plays once; stageScene stays
		// STAGE_NOT_READY until UnlockNextLevel finishes.
		if (UserItemHandler.GetInstance().Controller.IsJustPassLevel) {
			UserItemHandler.GetInstance().Controller.IsJustPassLevel = false;
			StartCoroutine(UnlockNextLevel());
		}
		else {
			M3LevelButton newLastLevel = findLevelButton(lastUnlockedLevel);
			if(userIndicator != null) {
				userIndicator.transform.position = newLastLevel.transform.position;
			}
			
			// change stage to normal, wait for user input
			stageScene = STAGE_NORMAL;
		}
	}
	
	private void OnGUI() {
		
		// Debug builds only: login/logout and heart refill buttons; a successful login reloads
		// this scene.
		if(Debug.isDebugBuild) {
			
			if(CYROTO.IsLoggedIn) {
				
				if(GUI.Button(new Rect(10, 10, 50, 50), "Logout")) {
					LoginHelper.GetInstance().Logout();
				}
				
			} else {
				
				if(GUI.Button(new Rect(10, 10, 50, 50), "Login")) {
					
					LoginHelper.GetInstance().Login(delegate(bool success) {
						if(success) {
							M3SceneManager.GetInstance().LoadScene("AdvScene");
						}

					});
				
				}
			}
			
			if(GUI.Button(new Rect(10, 60, 50, 50), "Full HP")) {
				UserItemHandler.GetInstance().Controller.DebugRefillFullHeart();
			}
		}
	}

	public void Update () {
		UserItemController itemController = UserItemHandler.GetInstance().Controller;
		// Seconds are not zero-padded, e.g. "HP:3 - 4:7".
		string hpLabel = "HP:" + itemController.Hearts;
		if(!itemController.IsHeartFull()) {
			TimeSpan timeToNextHeart = itemController.GetTimeToNextHeartFulfilment();
			hpLabel += " - " + timeToNextHeart.Minutes + ":" + timeToNextHeart.Seconds;
		}
		if(HpText != null) {
			HpText.text = hpLabel;
		}

		if(stageScene == STAGE_NOT_READY) {
			return;
		} 
		if(stageScene == STAGE_NORMAL) {
			bool released 			= M3InputManager.GetInstance().GetInputReleased();
			bool pressed 			= M3InputManager.GetInstance().GetInputPressed();
			bool hold 				= M3InputManager.GetInstance().GetInputHold();
			Vector2 inputPosition 	= M3InputManager.GetInstance().GetInputPosition();
			
			// handle inertia
			if (!pressed && !hold && moveVelocity != 0) {
				float moveDelta = (2*moveVelocity-startMoveVelocity) * Time.deltaTime;

				moveVelocity -= moveDelta * MoveFriction;			
				// Moving past the top or bottom limit bounces: velocity reverses at 10% and the
				// camera does not move this frame.
				if(moveVelocity < 0){
					if(MainCamera.transform.position.y - moveDelta > this.MapFrame.Top - MainCamera.orthographicSize){
						startMoveVelocity = moveVelocity = -moveVelocity*0.1f;
						moveDelta = 0.0f;
					}
				}else if(moveVelocity > 0){
					if(MainCamera.transform.position.y - moveDelta < this.MapFrame.Bottom + MainCamera.orthographicSize){
						startMoveVelocity = moveVelocity = -moveVelocity*0.1f;
						moveDelta = 0.0f;
					}			
				}
				
				MainCamera.transform.Translate(new Vector3(0, -moveDelta, 0));
				
				// Velocity below 0.2 is snapped to zero so the scroll comes to rest.
				if(Mathf.Abs(moveVelocity) < 0.2) {
					moveVelocity = 0;
				}
			}
			
			ProcessInput(pressed, hold, released, inputPosition, 0);
		} else if(stageScene == STAGE_WORLD_TRANSITION) {
		} else if(stageScene == STAGE_UNLOCKING_LEVEL) {
		} else if(stageScene == STAGE_UNLOCKING_CHAPTER) {
		}
	}

	public bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId) {	
		// Only the first finger is handled.
		if(fingerId != 0) return false;
		if(!pressed && ! hold && !released) return false;
		
		Vector2 screenInput = M3InputManager.GetInstance().GetScreenInputPosition();
		
		if(pressed) {
			this.validClick = true;
			this.oldScreenInput = screenInput;
			this.startMoveVelocity = this.moveVelocity = 0.0f;
		}else if(released && fingerId == 0) {
			this.oldScreenInput = Vector2.zero;
			this.dragStopCount = 0;
		}
		
		if(hold && !this.oldScreenInput.Equals(Vector2.zero)) {
			// Converts screen pixels to world units; the view is twice orthographicSize tall. For
			// example, a 100 px drag on a 1000 px tall screen with orthographicSize 5 moves the camera 1.
			float moveDelta = (screenInput.y - this.oldScreenInput.y) / Screen.height * 2 * MainCamera.orthographicSize;
			
			// At a limit the camera is snapped to it and the velocity is left unchanged.
			if(MainCamera.transform.position.y - moveDelta > this.topCameraY) {
				MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, this.topCameraY, MainCamera.transform.position.z);
			}else if(MainCamera.transform.position.y - moveDelta < this.bottomCameraY) {
				MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, this.bottomCameraY, MainCamera.transform.position.z);
			}else {
				
				float moveVelocity = moveDelta/Time.deltaTime;
				// For up to 5 slow frames the earlier velocity is kept, so a short pause before
				// release still leaves inertia.
				if(Mathf.Abs(moveVelocity) < 10f && this.dragStopCount < 5){
					moveVelocity = this.moveVelocity;
					this.dragStopCount++;
				}
				
				this.startMoveVelocity = this.moveVelocity = moveVelocity;
				
				float absMoveVelocity = Mathf.Abs(this.moveVelocity);
				// Faster than 5 units per second counts as a drag, not a click.
				if(absMoveVelocity > 5f){
					this.validClick = false;
				}
				
				MainCamera.transform.Translate(new Vector3(0, -moveDelta, 0));
			}
			
			this.oldScreenInput = screenInput;
		} // end if
		
		// Once invalid, the click stays invalid until the next press.
		if(!this.validClick) {
			return false;
		}
		
		foreach(M3LevelButton levelButton in levelButtonList) {
			if(levelButton.ProcessInput(pressed, hold, released, inputPosition)) {
				// Without a heart no scene loads, but the input is still consumed and true is
				// returned.
				if(UserItemHandler.GetInstance().Controller.UseHeart()) {
					int levelId = int.Parse(levelButton.name.Replace("Level", string.Empty));
					
					LevelDataManager.SelectLevelById(levelId);
					M3SceneManager.GetInstance().LoadScene("GameScene");
				}

				return true;
			}
		}
		
		return false;
	}
	
	private IEnumerator UnlockNextLevel() {
		// Waits a second, hides the newest level, then moves the indicator over 2 seconds from the
		// previous level to it before enabling input.
		yield return new WaitForSeconds(1f);

		M3LevelButton lastLevelNode = findLevelButton(lastUnlockedLevel);
		M3LevelButton previousLevelNode = findLevelButton(prevUnlockLevel);

		lastLevelNode.SetEnable(false);
		
		userIndicator.transform.position = previousLevelNode.transform.position;
		
		yield return StartCoroutine(moveObject(userIndicator.transform, lastLevelNode.transform.position, 2f));
		lastLevelNode.SetEnable(true);
		
		stageScene = STAGE_NORMAL;
	}
	
	/// <summary>
	/// Lowest camera y that keeps the view inside MapFrame, e.g. Bottom 0 with orthographicSize 5
	/// gives 5.
	/// </summary>
	private float bottomCameraY {
		get{
			return MapFrame.Bottom + MainCamera.orthographicSize;
		}
	}
	
	private float topCameraY {
		get{
			return MapFrame.Top - MainCamera.orthographicSize;
		}
	}
	
	/// <summary>
	/// Centres the camera on the object vertically, clamped to the map limits.
	/// </summary>
	private void focusToObject(Transform obj) {
		float focusTargetY = obj.position.y;
		if(focusTargetY > topCameraY) {
			focusTargetY = topCameraY;
		}
		else if(focusTargetY < bottomCameraY) {
			focusTargetY = bottomCameraY;
		}
		
		MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, focusTargetY, MainCamera.transform.position.z);
	}
	
	/// <summary>
	/// t grows by deltaTime/time each frame, so the move takes about time seconds, with the camera
	/// following each step.
	/// </summary>
	private IEnumerator moveObject(Transform obj, Vector3 targetPosition, float time) {
		Vector3 startPosition 	= obj.position;
		float t 				= 0f;
		MathUtils.EaseEquation ease	= MathUtils.GetEaseEquation(MathUtils.EASE_QUAD | MathUtils.EASE_IN);
		
		while(t <= 1f) {
			float X = ease(startPosition.x, targetPosition.x, t);
			float Y = ease(startPosition.y, targetPosition.y, t);
			float Z = ease(startPosition.z, targetPosition.z, t);
			
			obj.position = new Vector3(X, Y, Z);
			focusToObject(obj);
			
			t += Time.deltaTime / time;
			yield return null;
		}
	}
	
	private M3LevelButton findLevelButton(int levelId) {
		// Returns null when no button has the name "Level" plus the id.
		return levelButtonList.Find(l => l.name == "Level" + levelId);
	}
}
