using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

public class FarmCubesMapScene : M3BaseScene
{
    private const uint STAGE_NOT_READY = 0;
    private const uint STAGE_NORMAL = STAGE_NOT_READY + 1;
    private const uint STAGE_UNLOCKING_LEVEL = STAGE_NORMAL + 1;
    private const uint STAGE_UNLOCKING_CHAPTER = STAGE_UNLOCKING_LEVEL + 1;
    private const uint STAGE_WORLD_TRANSITION = STAGE_UNLOCKING_CHAPTER + 1;

    private const float BUTTON_OFFSET_IN_MAP_PIECE = 1.03f;

    private const int PUB_TUTORIAL_LEVEL = 8;
    
    private const float YOFFSETCORRECTION = -0.9f;
    
    /// <summary>
    /// Event fired when a Bundle button needs to be shown.
    /// </summary>
    public event System.Action<BundleEventData.BundleType> DisplayBundleButton;
    /// <summary>
    /// Event fired when a Bundle button needs to be hide.
    /// </summary>
    public event System.Action<string> DismissBundleButton;

    #region Stage \'Normal\' members
    ///////////////////////////////////////////////////////////////////////////////////////////////////
    // START Map piece configuration
    //
    [HideInInspector]
    public float MapProgressPercent = 0;
    
    private float mapProgressBacking = 0;
    
    private float maxOffset = 0;
    private float minOffset = 1.11f;
    private float mapProgress_Old = -999f;

    [SerializeField]
    [Range(0.01f, 1f)]
    private float offsetSpace = 0.2f;
    
    [System.Serializable]
    private class CarrouselMapPiece
    {
        public Transform Piece;
        public float Offset;
        
        public void Initialize()
        {

        }
    }
    
    private List<CarrouselMapPiece> mapPiecesList;
    //
    // END Map piece configuration
    // START Map pieces button

    public List<LevelNodeNew> LevelNodeButtons;
    
    //
    // END Map pieces button
    //
    ///////////////////////////////////////////////////////////////////////////////////////////////////


    ///////////////////////////////////////////////////////////////////////////////////////////////////
    // START Chapter
    //
    private MovieClip masterMC;
    
    [SerializeField]
    private MovieClipBehaviour mapMaster;

    [SerializeField]
    private Transform mapHillTemplate;

    private List<M3LevelButton> levelButtonList;
    private M3LevelButton currentLevel;
    private M3LevelButton prevLevel;

    private Transform sunray;
    private Transform userIndicator;
    private Transform friendIndicator;
    public Transform FriendIndPrefab;
    public Transform Sunray;

    public float IndicatorMovingTime;
    public float MoveFriction;
    
    private Transform focusTarget;

    private uint stageScene = STAGE_NOT_READY;

    public MapFrame MapFrame;

    public M3Button ButtonGoForth;
    public M3Button ButtonGoBack;

    private int lastUnlockedLevel = 0;

    private ChapterData currentChapter;
    private ChapterData lastLevelChapter;
    private Transform unlockingChapter;
    //
    // END Chapter
    ///////////////////////////////////////////////////////////////////////////////////////////////////

    public GUIText HpText;

    public bool StandAlone = false;

    private Vector3 halfScreen;

    public GameObject LevelNodePrefab;
    public GameObject UserIndicatorPrefab;
    public GameObject goldBuyingButton;
    public GameObject soundButtons;
    public GameObject messageCenterButton;
    public GameObject PUBCenterButton;
    public GameObject BeanBuyingButton;
    public GameObject DailyTaskButton;
    public GameObject StarterPackBundleButton;

    public BezierSpline SlicePath;
    
    private float startMoveVelocity = 0;
    private float moveVelocity = 0;
    
    //Rate Us Function
    
    [SerializeField]
    private List<int> RateUsLevels;

    private UserProgressController userDataController;

    private GameObject userAvatar;

    #region Bundle Package Variables

    private bool blockMapSceneEvents = false;

    private List<BundleEventData.BundleType> currentBundleEventDataTypeList = new List<BundleEventData.BundleType>();

    private List<BundleEventData> currentBundleEventDataList = new List<BundleEventData>();

    private List<BundleEventData.BundleType> expiredBundleEventDataTypeList = new List<BundleEventData.BundleType>();

    private List<BundleEventData> expiredBundleEverntDataList = new List<BundleEventData>();

    private bool waitForRewardClaim = false;

    #endregion

    #region debug gui 
    private int selectedLevelNumber = 0;

    #endregion debug gui

    private UserIndicatorHelper userIndicatorHelper;

    private Dictionary<int, FriendAvatar> friendAvatarLookupTable = new Dictionary<int, FriendAvatar>();

    private Dictionary<int, LevelNodeNew> levelNodeNewLookupTable = new Dictionary<int, LevelNodeNew>();

    private BundleEventData currentBundleEventData = null;

    private bool startUnlock = false;

    private string unlockedLevel = string.Empty;

    #endregion

    #region Unity Functions

    public float autoScrollSpeed = 0.05f;
    public float autoScrollSpeed_30to3 = 0.363f;
    
    public float BackWardScrollSpeedModifier = 0.004f;
    
    private Vector2 oldScreenInput = Vector2.zero;
    
    public void Start()
    {
        FarmCubes.getInstance().DailyQuestSystem.Init();

        MovieClipPlayer.registerGlobalLinkage(typeof(LevelNodeMovieClip));
        MovieClipPlayer.registerGlobalLinkage("Wheat_LevelNodeAnimation", typeof (LevelNodeMovieClip));

        this.userIndicatorHelper = GetComponent< UserIndicatorHelper>();

        if (mapMaster == null || mapHillTemplate == null) 
        {
            Debug.LogError(name + " Missing Prefabs");
            return;
        }

        mapPiecesList = new List<CarrouselMapPiece>();

        masterMC = mapMaster.movieClip;
        for (int i = 0; i < masterMC.numChildren; i++)
        {
            MovieClip child = masterMC.getChildAt<MovieClip>(i);
            Transform t = Instantiate(mapHillTemplate) as Transform;
            t.parent = this.transform;
            t.name = child.getSymbolName();
            t.GetComponent<MovieClipBehaviour>().loadMovieClip(mapMaster.swf + ":" + child.getSymbolName());

            CarrouselMapPiece mapPiece = new CarrouselMapPiece();
            mapPiece.Piece = t.GetComponent<Transform>();
            mapPiece.Offset = child.y * offsetSpace/-250.0f;
            maxOffset = (mapPiece.Offset > maxOffset) ? mapPiece.Offset : maxOffset;
            mapPiece.Initialize();

            mapPiecesList.Add(mapPiece);
        }
        mapMaster.gameObject.SetActive(false);
        Destroy(mapMaster.gameObject);

        maxOffset -= YOFFSETCORRECTION;
        mapProgress = minOffset;

        if (StandAlone)
        {
            M3InputManager.GetInstance().Init(MainCamera);
            Init(null);
        }
    }
    
    private float mapProgress
    {
        get { return mapProgressBacking; }
        set { mapProgressBacking = value; }
    }
    
    private float getPercentage(float value, float min, float max) {
        return (((value - min) * 100) / (max - min));
    }

    public override void Init(string param = null)
    {
        base.Init();
        
        PopupManager.GetInstance().PopupPresented += handlePopupPresented;
        this.initialize();
        
        this.StarterPackBundleButton.GetComponent<StarterPackBundleButton>().LastChance += OnBundlePopupClose;
        this.refreshMapGUI();
    }
    
    private void initialize(){
        
        //prepare some data for level-nodes
        this.LevelNodeButtons = new List<LevelNodeNew>();
        foreach(CarrouselMapPiece mapData in this.mapPiecesList) {
            var levelNodeObject = mapData.Piece.gameObject;
            var mapPieceMonobehaviour = levelNodeObject.GetComponent<MovieClipBehaviour>();
            var levelNodeMovieClip = mapPieceMonobehaviour.movieClip;
            
            //get all level node from map-pieces and then position them into the map-piece
            for (int i = 0; i < levelNodeMovieClip.numChildren; ++i) {
                var levelNodeItem = levelNodeMovieClip.getChildAt<LevelNodeMovieClip>(i);
                if(levelNodeItem != null) {
                    var levelNodeClone = Instantiate(LevelNodePrefab) as GameObject;
                    levelNodeClone.transform.position = levelNodeObject.transform.position;
					levelNodeClone.transform.parent = levelNodeObject.transform;
                    levelNodeClone.transform.localPosition += new Vector3(levelNodeItem.x * 0.01f, -levelNodeItem.y * 0.01f + YOFFSETCORRECTION, -0.1f);

                    levelNodeMovieClip.removeChildAt(i--);
                    levelNodeItem = null;
                    
                    var levelNodeNew = levelNodeClone.GetComponent<LevelNodeNew>();
                    levelNodeNew.userData = mapData;
                    this.LevelNodeButtons.Add(levelNodeNew);
                }
                else {
                    #if UNITY_EDITOR
                    Debug.Log("child index: " + (levelNodeMovieClip.numChildren - (i + 1)));
                    #endif
                }
            }
        }
        
        this.LevelNodeButtons.Reverse();
        
        //init level nodes
        int levelId = 0;
        foreach(LevelNodeNew levelNodeNew in this.LevelNodeButtons) {
            levelId ++;
            levelNodeNew.LevelNumber = levelId.ToString();
            levelNodeNew.ClickedEvent += this.handleLevelNodePress;
        }
        
        this.userDataController = UserProgressHandler.GetInstance().Controller;
        
        //lock level nodes
        for(int chapterId = 1; chapterId <= LevelDataManager.ChapterCount; ++chapterId) {
            if(chapterId != 1) {
                continue;
            }
            
            for(int levelNodeId = 0; levelNodeId < LevelDataManager.ComingSoonNodeId; ++levelNodeId) {
                var levelNodeNew = this.LevelNodeButtons[levelNodeId];
                var thistLevelId = levelNodeId + 1;
                var isUnlocked = this.userDataController.IsNodeUnlocked(thistLevelId) || 
							(this.userDataController.IsNodeUnlocked(LevelDataManager.ComingSoonNodeId) && LevelDataManager.ComingSoonNodeId == (thistLevelId - 1));

                //init friend indicator if we are login
                if(CYROTO.IsLoggedIn && this.userIndicatorHelper.HasFriendSocialIdAtSpecificLevel(thistLevelId)) {
                    this.friendIndicator = this.userIndicatorHelper.CreateFriendIndicator(this.LevelNodeButtons[thistLevelId-1].gameObject.transform);
                    this.userIndicatorHelper.DisplayFriendIndicator(friendIndicator);
                    this.friendIndicator.GetComponent<FriendAvatar>().getNumberToDisplay(this.userIndicatorHelper.checkNumberOfFriends());
                }
                
                if(!isUnlocked) {
                    levelNodeNew.IsLocked = true;
                }
                else if(!UserItemHandler.GetInstance().Controller.IsJustPassLevel || this.userDataController.IsNodeUnlocked(thistLevelId + 1)) {
                    var levelStar = this.userDataController.GetLevelStar(thistLevelId);
                    levelNodeNew.StarCount = levelStar;
                    levelNodeNew.IsLocked = false;
                    
                    this.lastUnlockedLevel = thistLevelId;
                }
            }
        }
        
        //if user havent unlocked any levels, we assume the tutorial has been lost completed once, then we mark the first level as lastUnlockedLevel.
        if(this.lastUnlockedLevel == 0) {
            this.lastUnlockedLevel = 1;
        }
        
        //create user indicator
        if(this.userIndicator == null && this.UserIndicatorPrefab != null) {
            this.userIndicator = this.userIndicatorHelper.CreateUserIndicator(this.LevelNodeButtons[this.lastUnlockedLevel-1].gameObject.transform);
            if(CYROTO.IsLoggedIn) {
                this.userIndicatorHelper.DisplayUserIndicatorPicture(CYROTO.SocialUserId, this.userIndicator);
            }
            else {
                this.userIndicatorHelper.DisplayDefaultUserIndicatorPicture(this.userIndicator);
            }
        }
        
        if(UserItemHandler.GetInstance().Controller != null && UserItemHandler.GetInstance().Controller.IsJustPassLevel) {
            UserItemHandler.GetInstance().Controller.IsJustPassLevel = false;
            StartCoroutine(this.UnlockNextLevel());
        }
        else {
            //Focus to new unlocked level
            StartCoroutine(this.focusToLevelNode(lastUnlockedLevel-1, true));
            this.LevelNodeButtons[lastUnlockedLevel-1].HighLight();
            this.stageScene = STAGE_NORMAL;
        }
        
        
        #region Bundle Packages Events
        
        this.updateBundleStatus();
        
        if(isThereAnyBundlesExpired())
        {
            if(FarmCubes.getInstance().SoftRewardController.LastRewardedAmount > 0)
            {
                // Wait until the soft reward received on the last visit is claimed
                waitForRewardClaim = true;
            }

            StartCoroutine(displayExpiredBundleEvent());
        }
        else
        {
            spawnBundleIconForExistingBundle();
        }

        updateBundleStatus(true);

        #endregion
    }
    
    #region Enable/Disable Inputs
    
    /// <summary>
    /// Disables all input, except PUBCenterButton. Spawn new popup shouldn't be called in this method
    /// because it equals to "touch event".
    /// </summary>
	public void disableAllMapInputExceptPUBCenterButton()
    {
		enableTouchEventsForMap(false);
        this.PUBCenterButton.GetComponent<InteractiveUIMovieClipBehaviour>().enableTouch = true;
        blockMapSceneEvents = true;
    }


	/// <summary>
	/// Enables or disables the touch events for all buttons on this scene
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>

	private void enableTouchEventsForMap(bool value)
    {
		foreach(var item in this.LevelNodeButtons)
        {
			item.EnableInput = value;
		}
		enableTouchForMapGUI(value);
        this.refreshMapGUI();
        if (value)
        {
            RefreshMapNodes();
        }
	}

	private void enableTouchForMapGUI(bool value)
    {
		this.goldBuyingButton.GetComponent<InteractiveUIMovieClipBehaviour>().enableTouch = value;
		this.PUBCenterButton.GetComponent<InteractiveUIMovieClipBehaviour>().enableTouch = value;
		this.BeanBuyingButton.GetComponent<InteractiveUIMovieClipBehaviour>().enableTouch = value;
		this.DailyTaskButton.GetComponent<InteractiveUIMovieClipBehaviour>().enableTouch = value;
		this.soundButtons.GetComponent<InteractiveUIMovieClipBehaviour>().enableTouch = value;
        this.StarterPackBundleButton.GetComponent<InteractiveUIMovieClipBehaviour>().enableTouch = value;
		this.messageCenterButton.GetComponent<InteractiveUIMovieClipBehaviour>().enableTouch = value;
	}

    private void refreshMapGUI()
    {
        this.messageCenterButton.GetComponent<MessageCenterButton>().refreshCurrentMessageCount();
        this.PUBCenterButton.GetComponent<PUBCenterButton>().UpdatePUBDisplay();
        this.DailyTaskButton.GetComponent<DailyTaskButton>().Refresh();
    }

    #endregion
    
    #region popup handlers
	private void handleShowGoldPopup(int param)
    {
        PopupManager.SpawnPopup(PopupType.BuyGoldPopup, null, null);
	}
	
    private void handleShowOutOfHeartPopup(int param)
    {
        PopupManager.SpawnPopup(PopupType.OutOfHeartsPopup, null, null);
        FarmCubeAnalytics.getInstance().SelectRefillHeart(this.selectedLevelNumber, Analytics.ScreenType.MapScreen);
    }

    private void handleCloseOutOfHeartPopup(int param)
    {
        if(UserItemHandler.GetInstance().Controller.IsHeartFull())
        {
            FarmCubeAnalytics.getInstance().GetRefillHeart(this.selectedLevelNumber, Analytics.ScreenType.MapScreen);
        }
    }

    private void handleLevelNodePress(string levelNumber)
    {
        this.selectedLevelNumber = int.Parse(levelNumber);
        
        IPUB unlockedPub = FarmCubes.getInstance().PubCenterController.UnlockPUBForLevelAndReturn(this.selectedLevelNumber);
        
        if(this.selectedLevelNumber == LevelDataManager.ComingSoonNodeId) {
            PopupManager.SpawnPopup(PopupType.ComingSoonPopup, null, null);
        }
        else if(unlockedPub != null) {
			PopupManager.SpawnPopup(PopupType.PUBUnlockedPopup, unlockedPub, this.onPUBUnlockDismissed);
        }
        else if(this.userDataController.IsNodeUnlocked(getNodeIdFromLevelNumber(levelNumber))) {
            PopupManager.SpawnPopup(PopupType.BriefPopup, int.Parse(levelNumber), null);
        } else {
			// this should never be called
		}

        FarmSoundManager.Instance.Play("PopupBriefingScreen".GetHashCode());
    }

	private void handlePopupPresented(bool presented)
    {
		if(presented)
        {
			enableTouchEventsForMap(false);
            this.blockMapSceneEvents = true;

			return;
		}

		enableTouchEventsForMap(true);
        this.blockMapSceneEvents = false;
	}


    void OnGUI()
    {
        if(!Debug.isDebugBuild)
        {
            return;
        }
        
        #region God mode button
        
        float scaleToY = ((float)Screen.height / 1024);
        float scaleToX = ((float)Screen.width / 768);
        
        GUI.matrix = Matrix4x4.TRS(
            Vector3.zero,
            Quaternion.identity,
            new Vector3 (scaleToX, scaleToY, 1)
        );
        if(GUI.Button(new Rect(50, 900, 70, 70), "God Mode"))
        {
            PopupManager.SpawnPopup(PopupType.GodModePopup, null, null);
        }
        if(GUI.Button(new Rect(50, 820, 70, 70), "Start"))
        {
            BundlePackageManager.StartBundle(BundleEventData.BundleType.StarterPack);
        }

        if(GUI.Button(new Rect(50, 740, 70, 70), "LvUnlock"))
        {
            this.startUnlock = this.startUnlock ? false : true;
        }

        if(this.startUnlock)
        {
            this.unlockedLevel = GUI.TextField(new Rect(50, 620, 70, 30), this.unlockedLevel, 2);
            if(GUI.Button(new Rect(50, 660, 70, 70), "Unlock!"))
            {
                int level = 0;
                if(!int.TryParse(this.unlockedLevel, out level))
                {
                    return;
                }
                
                if(level == 0 || level > LevelDataManager.ComingSoonNodeId)
                {
                    return;
                }
                
                this.startUnlock = false;
                CYROTO.Reset();
                UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(level);
                M3SceneManager.GetInstance().LoadScene("AdvScene", null);
            }
        }
        
        #endregion god mode button
    }

	#endregion popup handlers

	#endregion

    #region Update

    public void Update()
    {
        // This is for back key of Android
        if (Input.GetKeyUp(KeyCode.Escape) && !PopupManager.PopupsArePresent && !blockMapSceneEvents)
        {
            PopupManager.SpawnPopup(PopupType.ExitConfirmPopop, null, null);
        }

        if (stageScene == STAGE_NOT_READY)
            return;

        if (stageScene == STAGE_NORMAL)
        {
            bool isReleased = M3InputManager.GetInstance().GetInputReleased();
            bool isPressed = M3InputManager.GetInstance().GetInputPressed();
            bool isHold = M3InputManager.GetInstance().GetInputHold();
            Vector2 inputPosition = M3InputManager.GetInstance().GetInputPosition();

            if (!isPressed && !isHold && moveVelocity != 0)
            {
                float dragD = (2 * moveVelocity - startMoveVelocity)*Time.smoothDeltaTime;
                moveVelocity -= dragD * MoveFriction;

                if (moveVelocity < 0 && mapProgress - dragD > maxOffset) 
                {
                    startMoveVelocity = moveVelocity = moveVelocity*0.1f;
                    dragD = 0;
                }
                else if (moveVelocity > 0 && mapProgress - dragD < minOffset) 
                {
                    startMoveVelocity = moveVelocity = -moveVelocity*0.1f;
                    dragD = 0;
                }

                mapProgress -= dragD;

                if (Mathf.Abs(moveVelocity) < 0.0005f) moveVelocity = 0;
            }

            if (!blockMapSceneEvents)
            {
                ProcessInput(isPressed, isHold, isReleased, inputPosition, 0);
            }
        }
        else if(stageScene == STAGE_UNLOCKING_CHAPTER)
        {
            //waiting for transition
        }
        else if(stageScene == STAGE_WORLD_TRANSITION)
        {

        }
        else if (stageScene == STAGE_UNLOCKING_LEVEL)
        {
            
        }

        #region Map Hill movement & Level-nodes position

        if (mapProgress == mapProgress_Old) return;

        this.RefreshMapNodes();
        
        #endregion
    }

    /// <summary>
    /// Handles the drag input that scrolls the map and keeps the scroll velocity for the inertia.
    /// </summary>
    /// <param name="pressed">If set to <c>true</c> pressed.</param>
    /// <param name="hold">If set to <c>true</c> held.</param>
    /// <param name="released">If set to <c>true</c> released.</param>
    /// <param name="inputPosition">Input position.</param>
    /// <param name="fingerId">Finger id, only the first finger is handled.</param>
    public bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
    {
        if (fingerId != 0) return false;

        if (pressed || hold || released)
        {
            Vector2 screenInputPos = M3InputManager.GetInstance().GetScreenInputPosition();

            if (pressed)
            {
                oldScreenInput = screenInputPos;
                startMoveVelocity = moveVelocity = 0;
            }
            else if (released && fingerId == 0)
            {
                oldScreenInput = Vector2.zero;
            }

            if (hold && !oldScreenInput.Equals(Vector2.zero))
            {
                float delta_y = (screenInputPos.y - oldScreenInput.y) / (Screen.height * 2);

                if (mapProgress - delta_y > maxOffset)
                {
                    mapProgress = maxOffset;
                }
                else if (mapProgress - delta_y < minOffset)
                {
                    mapProgress = minOffset;
                }
                else
                {
                    float mapMovementVelocity = delta_y / Time.smoothDeltaTime;

                    startMoveVelocity = moveVelocity = mapMovementVelocity;
                    mapProgress -= delta_y;
                }
                
                oldScreenInput = screenInputPos;
                
            }

            return false;
        }

        return false;
    }
    
    /// <summary>
    /// When we move the map from 30 -> 3, we must have some trick to move (we don't need to pass the @30 node!)
    /// </summary>
    /// <param name="lastUnlockedLevel"></param>
    /// <returns></returns>
    private bool isSpecialScrolling(int lastUnlockedLevel) {
        if(lastUnlockedLevel == 2) {
            return true;
        }
        return false;
    }
    
    private IEnumerator ShowPUBFirstTimePopup()
    {
        bool waitForPUBFirstTimePopup = true;

        while (waitForPUBFirstTimePopup)
        {
            if (!PopupManager.isSpawned<PUBFirstTimePopup>())
            {
                PopupManager.SpawnPopup(PopupType.PUBFirstTimePopup, null, (popup, dict) =>
                {
                    waitForPUBFirstTimePopup = false;
                    SoftCurrencyRewardCalculator.ShowPopup = false;
                });
            }
            yield return 0;
        }
    }
    
    
    private IEnumerator ShowRewardPopupIfWeHaveTo()
    {
        bool waitForRewardPopup = true;

        int lastReward = FarmCubes.getInstance().SoftRewardController.LastRewardedAmount;            
        while (waitForRewardPopup && lastReward > 0)
        {
            if (lastReward > 0)
            {
                if(!PopupManager.isSpawned<RewardPopup>())
                {
                    FarmSoundManager.Instance.Play("PopupSound".GetHashCode());
                        PopupManager.SpawnPopup(PopupType.RewardPopup, null, (popup, dict) =>
                                           {
                        waitForRewardPopup = false;
                        OnRewardPopupClose(popup, dict);
                    });
                }
                yield return 0;
            }
        }
    }
    
    private IEnumerator MoveWithTweening(float start, float end, float speed, Ease easeType)
    {
        float timeToTarget = (Mathf.Abs(end - start))/speed;
        yield return DOTween.To(x => { mapProgress = x; }, start, end, timeToTarget).SetEase(easeType).WaitForCompletion();
    }

    /// <summary>
    /// Unlocks the next level and animate the stars next to the level.
    /// </summary>
    /// <returns>no value</returns>
    private IEnumerator UnlockNextLevel()
    {
        #region Block input before unlocking start 
        
		enableTouchEventsForMap(false);
        blockMapSceneEvents = true;
        
        #endregion
        
        #region Focus to fresh unlocked node
        
        yield return 0;
        
        if (!isSpecialScrolling(lastUnlockedLevel)) {
            yield return StartCoroutine(focusToLevelNode(lastUnlockedLevel-1));
        } else {
            yield return StartCoroutine(this.focusToLevelNode(FarmCubesConfig.GetInstance().OriginLevelNode));
        }
        
        #endregion
        
        this.stageScene = FarmCubesMapScene.STAGE_NORMAL;
        this.LevelNodeButtons[lastUnlockedLevel-1].ResetStars();
        yield return new WaitForSeconds(2f);
        
        #region Show PowerUpBean popup if first time completing a level, this also checks for soft currency rewards
        
        if(SoftCurrencyRewardCalculator.ShowPopup) {
            yield return StartCoroutine(this.ShowPUBFirstTimePopup());
        }
        
        #endregion
        
        #region Animate the next level
        
        this.LevelNodeButtons[lastUnlockedLevel-1].AnimateStars();
        
        #region Toggle new level's avatar
        
        var userIndicatorAnimator = this.userIndicator.GetComponentInChildren<Animator>();
         
         if(userIndicatorAnimator != null) {
             userIndicatorAnimator.SetTrigger("CloseAvatar");
         }
        
        #endregion
        
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(this.ShowRewardPopupIfWeHaveTo());
        
        this.enableTouchEventsForMap(false);
        this.blockMapSceneEvents = true;
        
        //Animate the map because we unlocked a new node
        if (!isSpecialScrolling(lastUnlockedLevel)) {
            float targetMapProgress = BUTTON_OFFSET_IN_MAP_PIECE + (this.LevelNodeButtons[lastUnlockedLevel].userData as FarmCubesMapScene.CarrouselMapPiece).Offset;

			yield return StartCoroutine(MoveWithTweening(this.mapProgress, targetMapProgress, this.autoScrollSpeed, Ease.InOutQuad));
        }
        else {
            float targetMapProgress = BUTTON_OFFSET_IN_MAP_PIECE + (this.LevelNodeButtons[FarmCubesConfig.GetInstance().TargetlevelNode].userData as FarmCubesMapScene.CarrouselMapPiece).Offset;
            this.mapProgress = BUTTON_OFFSET_IN_MAP_PIECE + (this.LevelNodeButtons[FarmCubesConfig.GetInstance().OriginLevelNode].userData as FarmCubesMapScene.CarrouselMapPiece).Offset;
            
			yield return StartCoroutine(MoveWithTweening(this.mapProgress, targetMapProgress, this.autoScrollSpeed_30to3, Ease.InOutQuad));
        }
        
        this.userIndicator.parent = this.LevelNodeButtons[lastUnlockedLevel].gameObject.transform;
        this.userIndicator.position = this.userIndicator.parent.transform.position;
        
        #region Toggle new level's avatar
        
        if(userIndicatorAnimator != null) {
            userIndicatorAnimator.SetTrigger("OpenAvatar");
        }
        
        #endregion
        
        yield return StartCoroutine(this.LevelNodeButtons[lastUnlockedLevel].PlayUnlockAnimation());
        this.LevelNodeButtons[lastUnlockedLevel].IsLocked = false;
        this.userIndicator.gameObject.SetActive(true);

        var lastLevelNode = this.findLevelButton(lastUnlockedLevel);
        lastLevelNode.IsLocked = false;
        yield return new WaitForSeconds(0.8f);
        
        #endregion
        
        #region Rate Us

        if(lastUnlockedLevel == PUB_TUTORIAL_LEVEL && FarmCubes.getInstance().PubCenterController.GetActivePUB().Level == 1)
        {
            PlayMakerEventBridge.DispatchEvent(PlayMakerExternalEvent.PUB_TUTORIAL_LEVEL_UNLOCKED);
        }
        else if(shouldShowRateUs(lastUnlockedLevel))
        {
            PopupManager.SpawnPopup(PopupType.RateUsPopup, null, null);
        }
        else if(!PopupManager.isSpawned<BriefingScreenPopup>() && (lastUnlockedLevel + 1) != LevelDataManager.ComingSoonNodeId)
        {
            var unlockedPub = FarmCubes.getInstance().PubCenterController.UnlockPUBForLevelAndReturn(lastUnlockedLevel+1);
				
			if(lastUnlockedLevel == 6
			   && !CYROTO.IsLoggedInWithValidSession) {
				PopupManager.SpawnPopup(PopupType.ConnectToFaceBookPopup, null, onConnectToFacebookDismissed);
			}
            else if(BundlePackageManager.HasBundlePopupAtThisLevel(lastUnlockedLevel))
            {
                spawnBundlePopupAtCurrentLevel(lastUnlockedLevel);
            }
            else if (unlockedPub != null)
            {
                PopupManager.SpawnPopup(PopupType.PUBUnlockedPopup, unlockedPub, onPUBUnlockDismissed);
            }
            else
            {
                /*
                 * Popup next level briefing automatically
                 */
                FarmSoundManager.Instance.Play("PopupBriefingScreen".GetHashCode());
                PopupManager.SpawnPopup(PopupType.BriefPopup, (lastUnlockedLevel + 1), null);
            }
        }
        else {
            this.enableTouchEventsForMap(true);
            this.blockMapSceneEvents = false;
        }
        
        #endregion
    }

    private bool shouldShowRateUs(int level)
    {
        if(!RateUsLevels.Contains(level))
        {
            return false;
        }
        if(PlayerPrefs.HasKey("ShouldShowRatingPopup")
           && PlayerPrefs.GetInt("ShouldShowRatingPopup") == 0) 
        {
            return false;
        }
        
        return true;
    }

    #endregion
    
    #region popup callbacks
	private void onPUBUnlockDismissed(SwfPopup popup, Dictionary<string, string> param)
	{
		int unlockedAtLevel = 1;
		if(param.ContainsKey("unlockedAtLevel"))
		{
			unlockedAtLevel = int.Parse(param["unlockedAtLevel"]);
		}
		PopupManager.SpawnPopup(PopupType.BriefPopup, unlockedAtLevel, null);
	}

	private void onConnectToFacebookDismissed(SwfPopup popup, Dictionary<string, string> returnData)
	{
		PopupManager.SpawnPopup(PopupType.BriefPopup, (this.lastUnlockedLevel + 1), null);
	}

    private void focusToObject(Transform obj)
    {
        float y = obj.position.y;
        if ( y > topCameraY) {
            y = topCameraY;
        }
        else if (y < bottomCameraY) {
            y = bottomCameraY;
        }
        MainCamera.transform.position = new Vector3(
                                                MainCamera.transform.position.x, 
                                                y,
                                                MainCamera.transform.position.z);
    }
    #endregion
    
    #region map/map-piece related computation and refresh
    private void RefreshMapNodes()
    {
        #region Map Hill movement & Level-nodes position
        
        for (int i = 0; i < this.mapPiecesList.Count; i++) { 
            float p = (mapProgress - this.mapPiecesList[i].Offset) / 1.5f;
            float x = System.Math.Max(System.Math.Min(1f, p), 0f);
            Vector3 pos = this.SlicePath.GetPoint(x, false);
			
            this.mapPiecesList[i].Piece.position = pos;
            
            // Check how close is to camera and disable collider if too far and also make it invisble
            float zPosition = this.mapPiecesList[i].Piece.position.z;

            bool enableInput = false;
            if(zPosition < 2.4f && zPosition > -9f) {
                enableInput = true;
            }
            
            var levelNodeNew = this.getComponentCacheForIndex<LevelNodeNew>(i, this.levelNodeNewLookupTable, this.mapPiecesList[i]);
            var friendAvatar = this.getComponentCacheForIndex<FriendAvatar>(i, this.friendAvatarLookupTable, this.mapPiecesList[i]);
            if(levelNodeNew != null && !blockMapSceneEvents) {
                levelNodeNew.EnableInput = enableInput;
            }
            
            if(friendAvatar != null && !blockMapSceneEvents) {
                friendAvatar.EnableInput = enableInput;
            }
            
#if UNITY_EDITOR
            var infoDisplay = this.mapPiecesList[i].Piece.gameObject.GetComponentInChildren<MapPieceInfoDisplay>();
            if(infoDisplay != null) {
                infoDisplay.DistanceUpdate = zPosition;
                infoDisplay.PieceOffset = this.mapPiecesList[i].Offset;
            }
#endif
            
            bool makeObjectVisible = false;
            if (zPosition < 8f && zPosition > -10.5f)
            {
                makeObjectVisible = true;
            }
            this.mapPiecesList[i].Piece.gameObject.SetActive(makeObjectVisible);
        }
        mapProgress_Old = mapProgress;
        this.MapProgressPercent = this.getPercentage(this.mapProgress, this.minOffset, this.maxOffset);
        #endregion
    }
    
    private T getComponentCacheForIndex<T>(int i, Dictionary<int, T> lookupTable, FarmCubesMapScene.CarrouselMapPiece mapPiece) where T : Component
    {
        if(lookupTable.ContainsKey(i)) {
            return lookupTable[i];
        }
        
        var component = mapPiece.Piece.gameObject.GetComponentInChildren<T>();
        lookupTable.Add(i, component);
        
        return component;
    }
    #endregion
    
    #region level nodes transition animation
    
    /// <summary>
    /// Making MapScene focus to a level-node
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="targetPosition"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    private IEnumerator moveObject(Transform obj, Vector3 targetPosition, float time)
    {
        Vector3 startPosition = obj.position;
        float t = 0.0f;
        
        float easeDuration = 1;
        var ease = MathUtils.GetEaseEquation(MathUtils.EASE_QUAD | MathUtils.EASE_IN);
        
        while(t <= easeDuration)
        {
            //-- ease move
            float x = ease(startPosition.x, targetPosition.x, t);
            
            float y = ease(startPosition.y, targetPosition.y, t);
            float z = ease(startPosition.z, targetPosition.z, t);
            obj.position = new Vector3(x, y, z);
            focusToObject(obj);
            t += Time.deltaTime/time;
            yield return null;
        }
    }
    
    /// <summary>
    /// Making MapScene focus to a level-node
    /// </summary>
    /// <param name="levelId"></param>
    /// <param name="displayPopups"></param>
    /// <returns></returns>
    private IEnumerator focusToLevelNode(int levelId, bool displayPopups = false) {
        mapProgress = BUTTON_OFFSET_IN_MAP_PIECE + (this.LevelNodeButtons[levelId].userData as CarrouselMapPiece).Offset;
        yield return 0;
        
        if(displayPopups) { 
            if(SoftCurrencyRewardCalculator.ShowPopup) {
                yield return StartCoroutine(ShowPUBFirstTimePopup());
            }
            
            yield return StartCoroutine(ShowRewardPopupIfWeHaveTo());
        }
        
    }
    
    private LevelNodeNew findLevelButton(int levelId)
    {
        return this.LevelNodeButtons[levelId-1];
    }
    
    private int getNodeIdFromLevelNumber(string levelNumber)
    {
        return int.Parse(levelNumber);
    }

    private float bottomCameraY { 
        get {
            return minOffset;
        }
    }

    private float topCameraY { 
        get {
            return maxOffset;
        }
    }
    
	/// <summary>
	/// Unsubscribes from the popup and bundle button events.
	/// </summary>
	public override void AboutToDestroy() {
		base.AboutToDestroy();
		PopupManager.GetInstance().PopupPresented -= this.handlePopupPresented;
        this.StarterPackBundleButton.GetComponent<StarterPackBundleButton>().LastChance -= OnBundlePopupClose;
	}
    
    #endregion
    
    #region "last chance" IAP offer
	private void OnRewardPopupClose(SwfPopup popup, Dictionary<string, string> returnData)
	{
		if ((returnData.ContainsKey("DID_CLAIM")) && (returnData["DID_CLAIM"]== "true"))
		{
			waitForRewardClaim = false;
		}
	}        
    #endregion
    
    #region bundle package functions
    private IEnumerator displayExpiredBundleEvent()
    {
        while (waitForRewardClaim)
        {
            yield return 0;   
        }

        spawnBundleIconForExistingBundle();

        //Display popup for the newest bundle or (Last In) bundle
        spawnExpiredBundlePopup(0, 1);
    
        yield return 0;
    }
    
    /// <summary>
    /// Spawns the bundle popup at current level.
    /// 
    /// WARNING: We should "NEVER" spawns 2 popup at same time
    /// </summary>
    /// <param name="levelNumber">Level number.</param>
    private void spawnBundlePopupAtCurrentLevel(int levelNumber)
    {
        BundleEventData bundleDataFromCurrentLevel = BundlePackageManager.GetExistBundleFromCurrentLevel(levelNumber);

        //Just in case we don't have any bundle that have the same poplevelLocation
        if(null != bundleDataFromCurrentLevel)
        {
            UserItemController userItemController = UserItemHandler.GetInstance().Controller;
            BundleEventData.BundleType currentBundleType = bundleDataFromCurrentLevel.BundlePackageType;

            bool starterPackBundleStarted = BundlePackageManager.StartBundle(currentBundleType);
            PopupType popupType = PopupType.GetPopupTypeByString(bundleDataFromCurrentLevel.PopupName);

            if (starterPackBundleStarted)
            {
                //Check the current level and see if we need to spawn a popup or not
                PopupManager.SpawnPopup(popupType, null, null);
                
                FarmCubeAnalytics.getInstance().StarterPackEvents(FarmCubeAnalytics.StaterPackActionType.Instantiate, 
                                                                  BundlePackageManager.GetTimeDifferentFromStartTime(currentBundleType),
                                                                  userItemController.Hearts,
                                                                  true);
            }
        }
    }
    
    private bool isThereAnyBundlesExpired()
    {
        List<BundleEventData.BundleType> expiredBundleEventDataTypeList = BundlePackageManager.GetAllFinishEvenBundleWithoutLastVisit();

        if(expiredBundleEventDataTypeList.Count == 0)
        {
            return false;
        }

        this.expiredBundleEventDataTypeList = expiredBundleEventDataTypeList;
        return true;
    }

    private void updateBundleStatus(bool isLastVisit = false)
    {
        this.currentBundleEventDataTypeList = BundlePackageManager.GetAllAvaliableBundleInSaveData();

        if(this.currentBundleEventDataTypeList.Count <= 0)
        {
            return;
        }

        for(int loopIndex = 0; loopIndex < this.currentBundleEventDataTypeList.Count; ++loopIndex)
        {
            BundlePackageManager.CheckTimeAndUpdateStatus(this.currentBundleEventDataTypeList[loopIndex], isLastVisit);
        }
    }

    private void spawnExpiredBundlePopup(int index = 0, int NumberToSpawn = 1)
    {
        UserItemController userItemController = UserItemHandler.GetInstance().Controller;

        if(this.expiredBundleEventDataTypeList.Count == 0)
        {
            return;
        }

        for(int loopIndex = 0; loopIndex < this.expiredBundleEventDataTypeList.Count; ++loopIndex)
        {
            this.expiredBundleEverntDataList.Add(BundlePackageManager.GetExistBundleFromType(this.expiredBundleEventDataTypeList[loopIndex]));
        }

        for(int loopIndex = 0; loopIndex < NumberToSpawn; ++loopIndex)
        {
            PopupManager.SpawnPopup(PopupType.GetPopupTypeByString(this.expiredBundleEverntDataList[index + loopIndex].PopupName), null, OnBundlePopupClose);
            FarmCubeAnalytics.getInstance().StarterPackEvents(FarmCubeAnalytics.StaterPackActionType.Instantiate, 
                                                              BundlePackageManager.GetTimeDifferentFromStartTime(this.expiredBundleEverntDataList[index + loopIndex].BundlePackageType),
                                                              userItemController.Hearts,
                                                              true);
        }
    }

    private void spawnBundleIconForExistingBundle()
    {
        if(this.currentBundleEventDataTypeList.Count <= 0)
        {
            return;
        }

        for(int loopIndex = 0; loopIndex < currentBundleEventDataTypeList.Count; ++loopIndex)
        {
            if(this.DisplayBundleButton != null)
            {
                this.DisplayBundleButton(this.currentBundleEventDataTypeList[loopIndex]);
            }

            if(this.currentBundleEventDataList != null)
            {
                this.currentBundleEventDataList.Add(BundlePackageManager.GetExistBundleFromType(this.currentBundleEventDataTypeList[loopIndex]));
            }
        }
    }

    private void OnBundlePopupClose(SwfPopup popup, Dictionary<string, string> returnData)
    {
        if ((returnData.ContainsKey("LAST_VISIT")) && (returnData["LAST_VISIT"]== "true"))
        {
            if(this.DismissBundleButton != null)
            {
                this.DismissBundleButton(popup.name);
            }
        }

    }
    #endregion
}
