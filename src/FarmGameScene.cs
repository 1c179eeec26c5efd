/*
 * Runs a farm-themed match-three board on top of GameScene. Matches upgrade animal cubes, a cube
 * at MaxCubeLevel explodes and upgrades every cube of its type, and a run of such explosions
 * builds toward a frenzy that clears all upgraded cubes. Start hooks farm callbacks into the
 * inherited gameFlow states, and updateWaitForUserInputCallback checks clearing, running out of
 * moves, wolf feeding and boosters before handing over to the base. Once the level is cleared, a
 * second state machine, moveCompFlow, turns leftover moves into upgraded cubes and bombs and then
 * shows the win popup. Objective progress lives in farmLevelData and gameStats, and pending bombs,
 * projectiles in flight and wolf victims are shared state that the flow waits on.
 */
using DG.Tweening;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FarmGameScene : GameScene
{
    /// <summary>
    /// Seconds that endChain waits, through eggcellentDelay, before Update sends the chain animal's
    /// egg icon to the egg objectives.
    /// </summary>
    private const float EGGCELLENT_TIME = 1.5f;

    /// <summary>
    /// Levels whose number is at or below this value get WinPopUpFirst rather than WinPopUp in
    /// displayWinPopup; with 3, levels 1 to 3 use it.
    /// </summary>
    private const int LEVELS_WITHOUT_REPLAYBTN = 3;

    /// <summary>
    /// Depth given to bomb, blast and animal explosion effects in createBomb,
    /// spawnAnimalExplosionFx and upgradeCubesFromAnimalExplosion.
    /// </summary>
    public const int Z_FOR_EXPLOSION_FX = -1;

    private const float Z_FOR_FRONT_SWAP_ROPE = -1.05f;

    private const float Z_FOR_BACK_SWAP_ROPE = 1.5f;

    /// <summary>
    /// Distance along z by which highlightTile moves a cube, its blocker and a live objective tile
    /// to lower z when highlighting, and back when unhighlighting; the two calls must pair up or
    /// the pieces keep a shifted depth.
    /// </summary>
    private const float Z_FOR_HIGHLIGHT_OFFSET = 5f;

    /// <summary>
    /// Depth at which the back glow is placed behind each highlighted tile.
    /// </summary>
    private const float Z_FOR_HIGHLIGHT_GLOW = -3f;

    /// <summary>
    /// Seconds between compensation shots when ten or fewer moves remain; calculateShootingDelay
    /// picks shorter gaps when more moves are left.
    /// </summary>
    public const float DEFAULT_SHOOTING_INTERVAL = 0.4f;

    /// <summary>
    /// Instances created up front for each cube prefab in initializeObjectPool.
    /// </summary>
    public const int DEFAULT_POOL_SIZE = 3;

    /// <summary>
    /// Seconds added per step of distance from a bomb, so blasts ripple outward; also the gap
    /// between bombs in explodeCompensatedCubes. A tile four steps away waits (4 − 1) × 0.08 = 0.24
    /// s.
    /// </summary>
    public const float BOMB_DELAY_INCREMENT = 0.08f;

    /// <summary>
    /// Depth for collect icons flying to the objective panel.
    /// </summary>
    private const float zForCollectIcon = -2f;

    public Transform SceneGUI;

    private GameboardUIController gameboardUI;

    public Color[] EvenRowColorList;

    public Color[] OddRowColorList;

    public Color BackgroundColor;

    /// <summary>
    /// Top animal level. Reaching it makes a cube explode in explodeAnimalCubesAtMaxLevel,
    /// calculateUpgradeLevel caps at it, and compensation upgrades straight to it.
    /// </summary>
    public int MaxCubeLevel = 4;

    /// <summary>
    /// Chain length at which the frenzy fires: the effect spawns, upgraded cubes are cleared in
    /// endChain and the chain count restarts.
    /// </summary>
    public int MaxChain = 10;

    /// <summary>
    /// Cascade depth of the current move: zeroed when a player move enters ResolveCombination,
    /// raised by one for each refill that leads back there, and passed to CombineWithOtherAnimal.
    /// </summary>
    public int EscalationLevel;

    /// <summary>
    /// Score added for each leftover move that compensateCube turns into a max-level cube.
    /// </summary>
    public int ScorePerCompensatedMove = 3000;

    /// <summary>
    /// Bomb prefab indices into fxPrefabs. createBomb and breakWallFromBomb pick the blast pattern
    /// by comparing the passed index with these fields, so the four bomb values need to differ from
    /// one another.
    /// </summary>
    public int HorizontalBombPrefab = 1;

    public int VerticalBombPrefab;

    public int SuperBombPrefab = 2;

    public int CrossBombPrefab = 3;

    /// <summary>
    /// fxPrefabs index of the projectile that flies from an exploding or bomb cube to each cube it
    /// upgrades.
    /// </summary>
    public int upgradeProjectilePrefab = 5;

    /// <summary>
    /// fxPrefabs index of the blast effect spawned at every bomb and animal explosion, also passed
    /// to despawnDestroyedCube when upgraded cubes are cleared.
    /// </summary>
    public int BlastAllPrefab = 6;

    /// <summary>
    /// Explosion effect per animal type: spawnAnimalExplosionFx indexes this array by the cube's
    /// Type, so it needs an entry for every type that can pop.
    /// </summary>
    public int[] AnimalExplosionPrefabs = new int[]
    {
		0,
		7,
		8,
		9,
		10,
		11,
		12
    };

    /// <summary>
    /// Projectile fired from the score board during compensation.
    /// </summary>
    public int starProjectilePrefab = 16;

    public int winEffectPrefab = 17;

    public int farmFrenzyEffectPrefab = 18;

    /// <summary>
    /// Effect whose lifetime holds the BonusSequencePopup state of the compensation flow.
    /// </summary>
    public int bonusEffectPrefab = 20;

    /// <summary>
    /// Effect spawned when the board is shuffled; shuffleEffect keeps the instance.
    /// </summary>
    public int shufflePrefab = 21;

    public int SmokePuffPrefab = 22;

    public int FrontSwapRopePrefab = 23;

    public int BackSwapRopePrefab = 24;

    public int SplashWaterEffect = 25;

    /// <summary>
    /// Glow instantiated behind each highlighted tile under highlightHolder.
    /// </summary>
    public int HighlightBackGlow = 26;

    public int TargetLockEffect = 27;

    public int FrontFartingEffect = 28;

    /// <summary>
    /// Dark mask placed behind highlighted pieces by SetTilesForHighlighting.
    /// </summary>
    private int blackMaskWhileHighlighting = 29;

    public int UfoSuckRaysIndex = 30;

    /// <summary>
    /// Base speed, in world units per second, for collect icons;
    /// animateGameObjectToDestinationAndDestroy speeds them up as they approach.
    /// </summary>
    public float collectObjectiveSpeed = 1f;

    /// <summary>
    /// Scale an icon shrinks to on arrival. It starts at 1 and scales linearly with the remaining
    /// distance.
    /// </summary>
    public float collectObjectiveScale = 0.5f;

    /// <summary>
    /// Time.time after which the next compensation shot may fire.
    /// </summary>
    private float timeToNextFire;

    /// <summary>
    /// Gap between compensation shots, set by calculateShootingDelay.
    /// </summary>
    private float shootingInterval;

    /// <summary>
    /// True while a popup is presented; updateWaitForUserInputCallback then ignores input.
    /// </summary>
    private bool paused;

    /// <summary>
    /// Set by the debug Lose button. updateWaitForUserInputCallback then routes to
    /// ResolveCombination, and the next entry into WaitForUserInput spawns the lose popup and
    /// clears the flag.
    /// </summary>
    private bool forceLose;

    private bool godMode;

    /// <summary>
    /// Running sum of AddMoves calls, including negative ones. getMovesConstraint subtracts it to
    /// get the level's own move limit, and resetGUI removes it from movesAvailable.
    /// </summary>
    private int totalMovesAdded;

    /// <summary>
    /// Boosters applied this attempt, counted in PUBUpdateCallback and reported with the win or
    /// lose analytics.
    /// </summary>
    private int pubActivationCounter;

    /// <summary>
    /// Tiles raised by the last SetTilesForHighlighting(true) call, kept so that the false call can
    /// lower the same tiles.
    /// </summary>
    private List<GameTile<Transform>> tilesToHighlight = new List<GameTile<Transform>>();

    /// <summary>
    /// Shuffle effect instance. While it exists, CanMove is false and shouldShuffleBoard will not
    /// start another shuffle.
    /// </summary>
    private Transform shuffleEffect;

    /// <summary>
    /// Moves collected by CalculateHint through OnNewMoveFound; cleared on each hint calculation.
    /// </summary>
    private List<IGameBoard.Move> possibleMoves;

    /// <summary>
    /// Frenzy effect instance. While it is active, input waits, the music stays damped and
    /// resolution may hold (see WaitforFarmFrenzy).
    /// </summary>
    private Transform farmFrenzyEffectObject;

    /// <summary>
    /// Per-tile delay step for line-bomb bounces. Each tile adds delayPerStep × delayDecay, 0.1 ×
    /// 0.95 = 0.095 s with the defaults, so the step is constant rather than shrinking.
    /// </summary>
    public float delayPerStep = 0.1f;

    public float delayDecay = 0.95f;

    /// <summary>
    /// Bounce distance of the first cube next to a line blast. Each following cube gets
    /// factorDecayRate times the previous one: 0.4, 0.14, 0.049 with the defaults.
    /// </summary>
    public float factorInitLine = 0.4f;

    public float factorDecayRate = 0.35f;

    /// <summary>
    /// Bounce strength for super and cross bombs, before scaleBouncingForceVector divides it by the
    /// cube's offset.
    /// </summary>
    public float factorInitSuper = 0.4f;

    /// <summary>
    /// Bounce duration for the first cube. Line bombs multiply it by durationDecay per tile, giving
    /// 0.3, 0.18 and 0.108 s.
    /// </summary>
    public float durationInit = 0.3f;

    public float durationDecay = 0.6f;

    /// <summary>
    /// Booster state for this scene, created lazily by ActivePUB.
    /// </summary>
    private GamePUB gamePUB;

    /// <summary>
    /// Backing field for highlightHolder; null means a new holder is created on the next access.
    /// </summary>
    private Transform highlightHolderInstance;

    /// <summary>
    /// Pairs of obstacle name prefix and fx index; Awake expands them into breakObstacleFxLookup.
    /// </summary>
    public FarmGameScene.BreakObstacleFx[] BreakObstacleFxPrefabs;

    /// <summary>
    /// Maps a spawned obstacle's instance name (prefab name plus "(Clone)") to its break effect
    /// index for playBreakFx.
    /// </summary>
    private Dictionary<string, int> breakObstacleFxLookup;

    /// <summary>
    /// Obstacle names starting with this prefix count as wheat for events, icons and
    /// CountCollectedWheat.
    /// </summary>
    public string wheatPrefabsNamePrefix;

    /// <summary>
    /// Obstacle names starting with this prefix count as corn; corn counts double in
    /// CountCollectedCorn.
    /// </summary>
    public string cornPrefabsNamePrefix;

    public FarmGameScene.FarmLevelData farmLevelData;

    public FarmTutorialData farmTutorialData;

    public Texture textureForGodModeButton;

    public FarmTutorialController farmTutorialController;

    public bool EnableDebugGUI = true;

    /// <summary>
    /// Preset cube levels from farmLevelData.boardCubesLevelData, indexed [row, column]; null when
    /// the level has none.
    /// </summary>
    private int[,] cubesLevelIndexData;

    /// <summary>
    /// Consecutive same-type max-level explosions in the current move's cascade. It is reset on a
    /// type change, at the frenzy and whenever input wait begins.
    /// </summary>
    private int chainCount;

    /// <summary>
    /// Type of the chain that reached two steps; spawnCollectIcon matches egg objectives against
    /// it.
    /// </summary>
    private int chainType;

    /// <summary>
    /// Type of the last max-level cube exploded; the next explosion prefers this type so that a
    /// chain can continue.
    /// </summary>
    private int lastExplodedCubeType;

    /// <summary>
    /// Countdown, in scaled seconds, to the egg icon after a frenzy; negative when idle.
    /// </summary>
    private float eggcellentDelay;

    /// <summary>
    /// Selected level id as text, parsed back with int.Parse for analytics and popups.
    /// </summary>
    private string levelNumber;

    /// <summary>
    /// Move count at the last wolf update, so that wolves act once per move.
    /// </summary>
    private int moveCountWhenWolfLastUpdated;

    /// <summary>
    /// Victim tiles whose eating animation is running. Input waits until the list is empty, and a
    /// tile in it cannot be picked again.
    /// </summary>
    private List<GameTile<Transform>> animalsBeingEatenByWolf;

    /// <summary>
    /// Goal reminder shown in briefing; while it is set, briefing does not show it a second time.
    /// </summary>
    private SwfPopup goalReminderPopup;

    /// <summary>
    /// Keys of the objectives not met, rebuilt by checkFailObjectives.
    /// </summary>
    private List<string> failObjectives;

    /// <summary>
    /// Names for the lose popup, rebuilt by checkFailObjectives; a failed animal objective
    /// contributes the name of each unfinished animal.
    /// </summary>
    private List<string> failureObjectiveNames;

    /// <summary>
    /// Objective keys present in this level, rebuilt by GetLevelObjectives and read by the
    /// percentage methods.
    /// </summary>
    private List<string> levelObjectives;

    private Dictionary<int, int> chainedCubes;

    /// <summary>
    /// Upgrade counts for analytics, keyed by getKeyOfUpgradedCube.
    /// </summary>
    private Dictionary<int, int> upgradedCubeInfo;

    /// <summary>
    /// Cubes that earned a bomb in updateCubeCombinations, each with the tile where its bomb goes;
    /// the bombs spawn once the cascade would leave ResolveCombination.
    /// </summary>
    private Dictionary<AnimalCube, GameTile<Transform>> cubeExplosionLookup;

    /// <summary>
    /// Moves used at the moment the level was cleared; 0 means not stored yet. Keeps analytics and
    /// MovesUsed from counting compensation moves.
    /// </summary>
    private int moveUsedBeforeMoveCompensation;

    /// <summary>
    /// Progress of the end-of-level win wave; set back to Off after each restart.
    /// </summary>
    private FarmGameScene.WinWaveAnimationState winWaveState;

    /// <summary>
    /// Projectiles in flight. updateProjectiles moves them, and ResolveCombination holds while any
    /// remain.
    /// </summary>
    private List<FarmGameScene.Projectile> upgradeProjectiles;

    /// <summary>
    /// End-of-level flow, null until the level is cleared and again after a reset. While it exists,
    /// createBomb ignores disableBombs.
    /// </summary>
    private MoveCompensationFlow moveCompFlow;

    private PUBFlow pubFlow;

    /// <summary>
    /// Booster type used when the scene runs standalone.
    /// </summary>
    public PUBType m_StandalonePUBType;

    [Range(1f, 15f)]
    public int m_StandalonePUBLevel = 1;

    private Transform winEffectObject;

    private Transform bonusEffectObject;

    /// <summary>
    /// Counts returns to ClearUpgradedCubes from ResolveCombination once moves run out; once it is
    /// above zero, the next settled board starts the win wave.
    /// </summary>
    private int clearUpgradedCubesCount;

    private FarmGameScene.SaveData saveData;

    /// <summary>
    /// Raised with the chain type when a chain reaches two steps, unless chains are disabled.
    /// </summary>
    public event Action<int> FarmFrenzyBegan;

    /// <summary>
    /// Raised when a chain gives way to another type, and on reset.
    /// </summary>
    public event Action FarmFrenzyEnd;

    /// <summary>
    /// Raised on each entry to WaitForUserInput and by the debug Activate button; the booster
    /// listens to it to allow activation.
    /// </summary>
    public event Action BeginWaitForUserAction;

    /// <summary>
    /// Raised when input wait ends for any state except ResolveBooster, and each frame the cleared
    /// level is handled.
    /// </summary>
    public event Action EndWaitForUserAction;

    /// <summary>
    /// Chain step count and board position of the exploding cube for each step from two up to
    /// MaxChain.
    /// </summary>
    public event Action<int, float, float> FarmFrenzyChain;

    /// <summary>
    /// Type and level of each combined cube.
    /// </summary>
    public event Action<int, int> CubeCollect;

    /// <summary>
    /// Raised when a player move, not a cascade, starts resolving.
    /// </summary>
    public event Action MoveComplete;

    public event Action RestartLevel;

    public event Action LevelComplete;

    /// <summary>
    /// Creates the booster state lazily, so it exists whichever caller reaches it first.
    /// </summary>
    public GamePUB ActivePUB
    {
        get
        {
            if (gamePUB == null)
            {
                gamePUB = new GamePUB();
            }

            return gamePUB;
        }
    }

    /// <summary>
    /// Created on demand and parented under the scene. Setting it to null after destroying it makes
    /// the next access build a fresh holder.
    /// </summary>
    private Transform highlightHolder
    {
        get
        {
            if (highlightHolderInstance == null)
            {
                highlightHolderInstance = new GameObject("GlowHolder").transform;
                highlightHolderInstance.transform.parent = base.transform;
            }

            return highlightHolderInstance;
        }
        set { highlightHolderInstance = value; }
    }

    /// <summary>
    /// When true, ResolveCombination stays put while the frenzy effect is active instead of
    /// returning to input wait.
    /// </summary>
    public bool WaitforFarmFrenzy { get; set; }

    /// <summary>
    /// Finds the board UI and builds breakObstacleFxLookup. Each obstacle prefab whose name starts
    /// with an fx entry's name is keyed by the instance name Unity gives clones. An obstacle that
    /// matches two entries would make Dictionary.Add throw.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        gameboardUI = UnityEngine.Object.FindObjectOfType<GameboardUIController>();
        animalsBeingEatenByWolf = new List<GameTile<Transform>>();
        upgradeProjectiles = new List<FarmGameScene.Projectile>();
        breakObstacleFxLookup = new Dictionary<string, int>();
        for (int i = 0; i < BreakObstacleFxPrefabs.Length; i++)
        {
            FarmGameScene.BreakObstacleFx breakObstacleFx = BreakObstacleFxPrefabs[i];
            for (int j = 0; j < obstaclePrefabs.Length; j++)
            {
                Transform obstaclePrefab = obstaclePrefabs[j];
                if (obstaclePrefab.name.StartsWith(breakObstacleFx.name))
                {
                    breakObstacleFxLookup.Add(obstaclePrefab.name + "(Clone)", breakObstacleFx.prefabIndex);
                }
            }
        }
    }

    /// <summary>
    /// Registers farm handlers on gameFlow for ResolveCombination, Briefing, leaving
    /// WaitForUserInput and ResolveBooster. It then sets start values and, outside standalone,
    /// reports the level start to analytics.
    /// </summary>
    protected override void Start()
    {
        possibleMoves = new List<IGameBoard.Move>();
        base.Start();
        gameFlow.SetTransitionDelegate(new GameFlow.State.TransitionDelegate(resolveCombinationTransitionCallback), Match3Flow.GameState.ResolveCombination);
        gameFlow.SetTransitionDelegate(new GameFlow.State.TransitionDelegate(briefingTransitionCallback), Match3Flow.GameState.Briefing);
        gameFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(briefingUpdateCallback), Match3Flow.GameState.Briefing);
        gameFlow.SetExitTransitionDelegate(new GameFlow.State.TransitionDelegate(waitForUserInputExitTransitionCallback), Match3Flow.GameState.WaitForUserInput);
        gameFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(PUBUpdateCallback), Match3Flow.GameState.ResolveBooster);
        setupStartUpValues();
        if (!StandAlone)
        {
            // The booster id is frame label 0 of the active booster, and the level is reported as
            // 0 when there is no booster. Restart, the lose path and displayWinPopup repeat this
            // pattern.
            string pubId = gamePUB != null && gamePUB.ActivePUB != null ? gamePUB.ActivePUB.GetFrameLabel(0) : null;
            int level = (pubId != null) ? gamePUB.ActivePUB.Level : 0;
            // levelNumber must parse as an integer here.
            FarmCubeAnalytics.getInstance().PlayLevel(int.Parse(levelNumber), pubId, level, false, 0, 0, 0);
        }
    }

    /// <summary>
    /// Clears per-attempt tracking and wires the booster to the scene events, so it hears
    /// collections, finished moves and input waits. Standalone activates the inspector-chosen
    /// booster before Reset, upgrades it to m_StandalonePUBLevel and builds the tutorial controller
    /// here.
    /// </summary>
    private void setupStartUpValues()
    {
        moveUsedBeforeMoveCompensation = 0;
        totalMovesAdded = 0;
        upgradedCubeInfo = new Dictionary<int, int>();
        cubeExplosionLookup = new Dictionary<AnimalCube, GameTile<Transform>>();
        failObjectives = new List<string>();
        failureObjectiveNames = new List<string>();
        levelObjectives = new List<string>();
        if (StandAlone)
        {
            FarmCubes.getInstance().InitWithAccountId(StandAlone);
        }

        gamePUB = ActivePUB;
        if (!StandAlone)
        {
            gamePUB.Reset(this);
            CubeCollect += new Action<int, int>(gamePUB.HandleAnimalCollection);
            MoveComplete += new Action(gamePUB.HandleMoveDone);
            BeginWaitForUserAction += new Action(gamePUB.OnPUBCanBeActivated);
            EndWaitForUserAction += new Action(gamePUB.OnPUBCannotBeActivated);
        }
        else
        {
            FarmCubes.getInstance().PubCenterController.ActivatePUB(m_StandalonePUBType);
            gamePUB.Reset(this);
            CubeCollect += new Action<int, int>(gamePUB.HandleAnimalCollection);
            MoveComplete += new Action(gamePUB.HandleMoveDone);
            BeginWaitForUserAction += new Action(gamePUB.OnPUBCanBeActivated);
            EndWaitForUserAction += new Action(gamePUB.OnPUBCannotBeActivated);
            gamePUB.ActivePUB.UpgradeToLevel(m_StandalonePUBLevel);
            InitTutorialController();
        }
    }

    /// <summary>
    /// Blocks swaps while a shuffle effect exists, when no moves remain or once the level is
    /// cleared, on top of the base checks.
    /// </summary>
    public override bool CanMove()
    {
        return !(shuffleEffect != null) && !OutOfMoves() && !LevelCleared() && base.CanMove();
    }

    /// <summary>
    /// Every row drops from the same height.
    /// </summary>
    protected override float getDropHeightForRow(int x)
    {
        return -3.5f;
    }

    /// <summary>
    /// Spawns the narrator and segments only outside standalone and when CanShowTutorial allows;
    /// otherwise the controller exists but shows nothing.
    /// </summary>
    private void InitTutorialController()
    {
        farmTutorialController = new FarmTutorialController(farmTutorialData);
        if (!StandAlone && farmTutorialController.CanShowTutorial())
        {
            farmTutorialController.SpawnNarrator();
            farmTutorialController.SpawnAllSegments(gameboardUI.transform, UnityEngine.GameObject.Find("SceneHolder").transform);
        }
    }

    /// <summary>
    /// Ignores param and passes null to the base. Subscribes to popup presentation so that popups
    /// freeze M3Time; AboutToDestroy removes that subscription.
    /// </summary>
    public override void Init(string param = null)
    {
        base.Init(null);
        InitTutorialController();
        gameboardUI = UnityEngine.Object.FindObjectOfType<GameboardUIController>();
        gameboardUI.SetupGUI();
        PopupManager.GetInstance().PopupPresented += new Action<bool>(HandlePopupPresented);
        M3Time.TimeScale = 1f;
    }

    /// <summary>
    /// Pools every cube, obstacle and fx prefab. Cubes get DEFAULT_POOL_SIZE ready instances, fx
    /// are pre-filled only when their SWFEffect asks for it (using its own poolSize), and obstacles
    /// start empty.
    /// </summary>
    protected override void initializeObjectPool()
    {
        for (int i = 0; i < cubePrefabs.Length; i++)
        {
            Transform cubePrefab = cubePrefabs[i];
            objectPool.CreatePool(cubePrefab, false);
            objectPool.PrecreateInstances(cubePrefab, DEFAULT_POOL_SIZE);
        }

        for (int j = 0; j < obstaclePrefabs.Length; j++)
        {
            Transform obstaclePrefab = obstaclePrefabs[j];
            objectPool.CreatePool(obstaclePrefab, false);
        }

        for (int k = 0; k < fxPrefabs.Length; k++)
        {
            Transform fxPrefab = fxPrefabs[k];
            objectPool.CreatePool(fxPrefab, false);
            SWFEffect effect = fxPrefab.gameObject.GetComponent<SWFEffect>();
            if (effect != null && effect.ShouldBeInEffectPool)
            {
                objectPool.PrecreateInstances(fxPrefab, effect.poolSize);
            }
        }
    }

    /// <summary>
    /// Spawns an effect and, when a callback is given, hands the callback to the effect's
    /// SWFEffect. With delay &gt; 0, spawnFx returns null, so a callback needs delay 0 and a prefab
    /// with SWFEffect.
    /// </summary>
    public Transform SpawnFarmFx(int prefabIndex, Vector3 spawnPos, Quaternion rotation, bool flipY, float delay = 0f, Action<string, object> callback = null, object param = null)
    {
        Transform result = this.spawnFx(prefabIndex, spawnPos, rotation, flipY, delay);
        if (callback != null)
        {
            result.GetComponent<SWFEffect>().SetCallback(callback, param);
        }

        return result;
    }

    public Transform SpawnFarmFx(int prefabIndex, Vector3 spawnPos, float delay = 0f)
    {
        return this.spawnFx(prefabIndex, spawnPos, delay);
    }

    /// <summary>
    /// Always negates y, turning a board position such as (column, row) into the scene's world
    /// position. Prefabs without SWFEffect are instantiated directly, while SWF ones go through the
    /// pool. A positive delay queues the spawn and returns null.
    /// </summary>
    protected override Transform spawnFx(int prefabIndex, Vector3 spawnPos, float delay = 0f)
    {
        Transform prefab = fxPrefabs[prefabIndex];
        spawnPos.y = -spawnPos.y;
        if (delay <= 0f)
        {
            if (prefab.gameObject.GetComponent<SWFEffect>() == null)
            {
                return UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity) as Transform;
            }

            return spawnSwfFx(prefab, spawnPos, Quaternion.identity);
        }
        else
        {
            delaySpawn(prefab, spawnPos, Quaternion.identity, delay);
        }

        return null;
    }

    /// <summary>
    /// Works like the other overload, but negates y only when flipY is set, so callers holding
    /// world positions pass false.
    /// </summary>
    protected override Transform spawnFx(int prefabIndex, Vector3 spawnPos, Quaternion rotation, bool flipY, float delay = 0f)
    {
        Transform prefab = fxPrefabs[prefabIndex];
        if (flipY)
        {
            spawnPos.y = -spawnPos.y;
        }

        if (delay <= 0f)
        {
            if (prefab.gameObject.GetComponent<SWFEffect>() == null)
            {
                return UnityEngine.Object.Instantiate(prefab, spawnPos, rotation) as Transform;
            }

            return spawnSwfFx(prefab, spawnPos, rotation);
        }
        else
        {
            delaySpawn(prefab, spawnPos, rotation, delay);
        }

        return null;
    }

    /// <summary>
    /// Takes an instance from the pool and parents it under the scene. When the prefab's effect
    /// reports pooling, playback starts with OnEffectCompleted to return the instance.
    /// </summary>
    private Transform spawnSwfFx(Transform prefab, Vector3 position, Quaternion rotation)
    {
        Transform instance = objectPool.Spawn(prefab, position, rotation);
        instance.parent = base.transform;
        if (prefab.gameObject.GetComponent<SWFEffect>().IsEffectInPool())
        {
            instance.gameObject.GetComponent<SWFEffect>().PlayEffect(new Action<SWFEffect>(OnEffectCompleted));
        }

        return instance;
    }

    /// <summary>
    /// Runs when a delayed spawn comes due; the position was already flipped when the spawn was
    /// queued.
    /// </summary>
    protected override void onExecuteDelayedSpawnEvent(int id, GameScene.SpawnDelayData data)
    {
        if (data.prefab.gameObject.GetComponent<SWFEffect>() == null)
        {
            UnityEngine.Object.Instantiate(data.prefab, data.position, data.rotation);
        }
        else
        {
            this.spawnSwfFx(data.prefab, data.position, data.rotation);
        }
    }

    /// <summary>
    /// Returns a finished pooled effect to the pool only when it is marked AutoDespawn.
    /// </summary>
    private void OnEffectCompleted(SWFEffect effect)
    {
        if (effect.AutoDespawn)
        {
            objectPool.Despawn(effect.transform);
        }
    }

    /// <summary>
    /// Reads optional preset levels. Each row string is split on DataSeparator and needs at least
    /// BoardWidth entries; an entry that does not parse leaves 0 in that cell.
    /// </summary>
    protected override void parseBoardData()
    {
        base.parseBoardData();
        if (farmLevelData.boardCubesLevelData == null || farmLevelData.boardCubesLevelData.Length == 0)
        {
            cubesLevelIndexData = null;
            return;
        }

        // Indexed [row, column]; preUpgradeCubes reads it as [y, x].
        cubesLevelIndexData = new int[base.BoardHeight, base.BoardWidth];
        for (int i = 0; i < base.BoardHeight; i++)
        {
            string[] rowEntries = farmLevelData.boardCubesLevelData[i].Split(GameScene.DataSeparator, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < base.BoardWidth; j++)
            {
                int value;
                if (!int.TryParse(rowEntries[j], out value))
                {
                    continue;
                }

                cubesLevelIndexData[i, j] = value;
            }
        }
    }

    /// <summary>
    /// Builds the end-of-level state machine. It starts in LevelClearedPopup, moves to
    /// ClearUpgradedCubes, then alternates between RefillBoard and ResolveCombination. While moves
    /// remain, it shows the bonus popup and fires the moves as upgrades; after a final clean pass
    /// it runs the win wave and EndOfLevelPopup. updateWaitForUserInputCallback calls its Update
    /// each frame.
    /// </summary>
    private void initMoveCompensation()
    {
        moveCompFlow = new MoveCompensationFlow();
        moveCompFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(moveCompUpdateLevelClearedPopup), MoveCompensationFlow.MoveCompState.LevelClearedPopup);
        moveCompFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(moveCompUpdateClearUpgradedCubes), MoveCompensationFlow.MoveCompState.ClearUpgradedCubes);
        moveCompFlow.SetTransitionDelegate(new GameFlow.State.TransitionDelegate(moveCompBonusPopupTransition), MoveCompensationFlow.MoveCompState.BonusSequencePopup);
        moveCompFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(moveCompUpdateBonusPopup), MoveCompensationFlow.MoveCompState.BonusSequencePopup);
        moveCompFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(moveCompUpdateUpgradeRandomCubes), MoveCompensationFlow.MoveCompState.UpgradeRandomCubes);
        moveCompFlow.SetTransitionDelegate(new GameFlow.State.TransitionDelegate(moveCompResolveCombinationTransitionCallback), MoveCompensationFlow.MoveCompState.ResolveCombination);
        moveCompFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(moveCompUpdateResolveCombination), MoveCompensationFlow.MoveCompState.ResolveCombination);
        moveCompFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(moveCompUpdateRefillBoard), MoveCompensationFlow.MoveCompState.RefillBoard);
        moveCompFlow.SetUpdateDelegate(new GameFlow.State.UpdateDelegate(moveCompUpdateEndOfLevelPopup), MoveCompensationFlow.MoveCompState.EndOfLevelPopup);
        moveCompFlow.Start(MoveCompensationFlow.MoveCompState.LevelClearedPopup);
        // Centred effect: for a board 8 wide and 10 high, the position is (3.5, 4, -1) before
        // spawnFx flips y.
        winEffectObject = spawnFx(winEffectPrefab, new Vector3((base.BoardWidth - 1) / 2f, (base.BoardHeight - 2) / 2f, -1f));
        clearUpgradedCubesCount = 0;
        calculateShootingDelay(levelData.movesAvailable, moveUsedBeforeMoveCompensation);
    }

    /// <summary>
    /// Waits for the win effect to finish. Each frame in the meantime, it stores the moves used so
    /// that analytics ignore compensation moves, and it keeps the pause button disabled.
    /// </summary>
    private GameFlow.State moveCompUpdateLevelClearedPopup()
    {
        if (winEffectObject != null && winEffectObject.gameObject.activeSelf)
        {
            storeMoveUsed();
            gameboardUI.PauseButtonEnabled = false;
            return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.LevelClearedPopup);
        }

        return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.ClearUpgradedCubes);
    }

    /// <summary>
    /// Combines every uncaged animal above level 1 that is not already combining or destroyed,
    /// without bombs. It then stays in this state until no cube is still combining, and only then
    /// refills.
    /// </summary>
    private GameFlow.State moveCompUpdateClearUpgradedCubes()
    {
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            Tile tile;
            AnimalCube animalCube = GameScene.GetCubeFromGameTile(current, 1, out tile) as AnimalCube;
            if (animalCube != null && animalCube.Level != 1 && !(animalCube.IsCombining || animalCube.IsDestroyed))
            {
                Blocker blocker = GameScene.GetCubeFromGameTile(current, 0) as Blocker;
                if (!(blocker != null))
                {
                    CombineCube(tile, animalCube, false, false, 0.5f, false);
                }
            }
        }

        despawnDestroyedCube(BlastAllPrefab);
        if (!isCubesCombining())
        {
            return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.RefillBoard);
        }

        return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.ClearUpgradedCubes);
    }

    /// <summary>
    /// Plays the bonus sound and spawns the bonus effect on entering BonusSequencePopup.
    /// </summary>
    private void moveCompBonusPopupTransition(GameFlow.State fromState)
    {
        FarmSoundManager.Instance.Play("BonusIn".GetHashCode());
        bonusEffectObject = spawnFx(bonusEffectPrefab, new Vector3((base.BoardWidth - 1) / 2f, (base.BoardHeight - 2) / 2f, -1f));
    }

    /// <summary>
    /// Holds while the bonus effect is alive, then moves on to firing the leftover moves.
    /// </summary>
    private GameFlow.State moveCompUpdateBonusPopup()
    {
        if (bonusEffectObject != null && bonusEffectObject.gameObject.activeSelf)
        {
            return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.BonusSequencePopup);
        }

        FarmSoundManager.Instance.Play("BonusOut".GetHashCode());
        return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.UpgradeRandomCubes);
    }

    /// <summary>
    /// Turns one leftover move into a max-level cube. Non-animals, cubes already at MaxCubeLevel,
    /// busy cubes and caged cubes return false. On success a star flies from the score board, the
    /// cube upgrades straight to MaxCubeLevel, one move is used and ScorePerCompensatedMove is
    /// added.
    /// </summary>
    private bool compensateCube(GameTile<Transform> gameTile)
    {
        Tile tile;
        AnimalCube animalCube = GameScene.GetCubeFromGameTile(gameTile, 1, out tile) as AnimalCube;
        if (animalCube == null || animalCube.Level == MaxCubeLevel || animalCube.IsCombining || animalCube.IsUpgrading)
        {
            return false;
        }

        Blocker blocker = GameScene.GetCubeFromGameTile(gameTile, 0) as Blocker;
        if (blocker != null)
        {
            return false;
        }

        Vector3 scoreBoardPosition = gameboardUI.GetScoreBoardPosition();
        // The score board position has its y negated before use, like other board positions in
        // this class.
        scoreBoardPosition.y = -scoreBoardPosition.y;
        Transform projectile = shootProjectile(starProjectilePrefab, scoreBoardPosition, null, tile, 2f);
        FarmSoundManager.Instance.Play("CompensationSpawn".GetHashCode());
        upgradeCube(tile, animalCube, MaxCubeLevel, false, projectile, 0f);
        gameStats.TrackMove();
        gameStats.TrackScore(ScorePerCompensatedMove);
        return true;
    }

    /// <summary>
    /// Picks the shot gap from the moves left: 5 gives 0.4 s, 15 gives 0.3 s and 25 gives 0.2 s, so
    /// long bonuses finish faster. Zero or negative values fall into the first branch.
    /// </summary>
    private void calculateShootingDelay(int moveAvailableForCurrentLevel, int moveUsedBeforeBonusTime)
    {
        int movesLeft = moveAvailableForCurrentLevel - moveUsedBeforeBonusTime;
        if (movesLeft <= 10)
        {
            shootingInterval = DEFAULT_SHOOTING_INTERVAL;
        }
        else if (movesLeft > 10 && movesLeft <= 20)
        {
            shootingInterval = 0.3f;
        }
        else if (movesLeft > 20)
        {
            shootingInterval = 0.2f;
        }
    }

    /// <summary>
    /// Fires one compensation shot per interval while moves remain, moving projectiles every frame.
    /// With no moves left and nothing combining, it detonates the max-level cubes.
    /// </summary>
    private GameFlow.State moveCompUpdateUpgradeRandomCubes()
    {
        updateProjectiles();
        int movesLeft = levelData.movesAvailable - gameStats.MoveUsed;
        if (movesLeft == 0 && !isCubesCombining())
        {
            explodeCompensatedCubes();
            return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.ResolveCombination);
        }

        // Tries up to 20 random tiles, then scans in row order, so a shot is found if any tile
        // qualifies. A success books the next shot time and stays in this state.
        if (Time.time > timeToNextFire && movesLeft > 0)
        {
            int i = 0;
            while (i < 20)
            {
                int x = UnityEngine.Random.Range(0, base.BoardWidth);
                int y = UnityEngine.Random.Range(0, base.BoardHeight);
                if (compensateCube(gameBoard[x, y]))
                {
                    timeToNextFire = Time.time + shootingInterval;
                    return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.UpgradeRandomCubes);
                }

                i++;
            }

            foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
            {
                if (!compensateCube(current))
                {
                    continue;
                }

                timeToNextFire = Time.time + shootingInterval;
                return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.UpgradeRandomCubes);
            }
        }
        else if (isCubesCombining() || Time.time <= timeToNextFire)
        {
            // Waiting for the next shot, or for combining cubes, keeps the state.
            return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.UpgradeRandomCubes);
        }

        // Reached when no tile could take a shot; the upgraded cubes are detonated and the flow
        // moves on to resolving.
        explodeCompensatedCubes();
        return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.ResolveCombination);
    }

    /// <summary>
    /// Detonates every max-level cube that is not already combining or destroyed, in row order. The
    /// n-th cube gets a delay of n × 0.08 s, so three cubes pop at 0, 0.08 and 0.16 s. Each gets a
    /// line bomb: horizontal when the random value exceeds 0.5, vertical otherwise.
    /// </summary>
    private void explodeCompensatedCubes()
    {
        int bombCount = 0;
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            Tile tile;
            AnimalCube animalCube = GameScene.GetCubeFromGameTile(current, 1, out tile) as AnimalCube;
            if (!(animalCube == null) && animalCube.Level >= MaxCubeLevel && !animalCube.IsCombining && !animalCube.IsDestroyed)
            {
                float combineDelay = BOMB_DELAY_INCREMENT * bombCount;
                tryBreakCombinableCage(current);
                CombineCube(tile, animalCube, false, false, combineDelay, false);
                int prefabIndex = this.VerticalBombPrefab;
                if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
                {
                    prefabIndex = this.HorizontalBombPrefab;
                }

                createBomb(prefabIndex, current, combineDelay);
                bombCount++;
            }
        }
    }

    /// <summary>
    /// Plays Win on each live animal, one column every two frames, then waits two seconds before
    /// marking the wave Completed. A board 8 columns wide takes 16 frames plus 2 s.
    /// </summary>
    private IEnumerator animateWinWaveCubes()
    {
        int columnIter = 0;
        while (columnIter < base.BoardWidth)
        {
            foreach (GameTile<Transform> current in gameBoard.TilesInColumn(columnIter))
            {
                Tile tile;
                AnimalCube animalCube = GameScene.GetCubeFromGameTile(current, 1, out tile) as AnimalCube;
                if (!(animalCube == null) && !animalCube.IsDestroyed)
                {
                    animalCube.PlayAnimation("Win");
                }
            }

            yield return null;
            yield return null;
            columnIter++;
        }

        yield return new WaitForSeconds(2f);
        winWaveState = FarmGameScene.WinWaveAnimationState.Completed;
    }

    /// <summary>
    /// Wraps the normal resolution step, and a refill result goes to RefillBoard. When the board
    /// settles with moves left, the flow goes to the bonus popup. With none left, the first settle
    /// clears upgraded cubes again, and the next one runs the win wave, then processLevelComplete
    /// and EndOfLevelPopup.
    /// </summary>
    private GameFlow.State moveCompUpdateResolveCombination()
    {
        GameFlow.State state = updateResolveCombinationCallback();
        if (state.Id == (int)Match3Flow.GameState.RefillBoard)
        {
            return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.RefillBoard);
        }

        if (state.Id == (int)Match3Flow.GameState.WaitForUserInput)
        {
            int movesLeft = levelData.movesAvailable - gameStats.MoveUsed;
            if (movesLeft > 0)
            {
                return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.BonusSequencePopup);
            }

            if (clearUpgradedCubesCount > 0)
            {
                // The coroutine starts only once; later frames wait here until it reports
                // Completed.
                if (winWaveState == FarmGameScene.WinWaveAnimationState.Off)
                {
                    StartCoroutine(animateWinWaveCubes());
                    winWaveState = FarmGameScene.WinWaveAnimationState.Animating;
                }

                if (winWaveState != FarmGameScene.WinWaveAnimationState.Completed)
                {
                    return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.ResolveCombination);
                }

                processLevelComplete();
                return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.EndOfLevelPopup);
            }
            else
            {
                clearUpgradedCubesCount++;
                return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.ClearUpgradedCubes);
            }
        }

        return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.ResolveCombination);
    }

    /// <summary>
    /// Restores the music unless the frenzy effect is still playing, runs the normal refill step,
    /// and returns to ResolveCombination when that step does.
    /// </summary>
    private GameFlow.State moveCompUpdateRefillBoard()
    {
        if (farmFrenzyEffectObject == null || !farmFrenzyEffectObject.gameObject.activeSelf)
        {
            FarmSoundManager.Instance.undampMusic();
        }

        GameFlow.State state = updateRefillBoardCallback();
        if (state.Id == (int)Match3Flow.GameState.ResolveCombination)
        {
            return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.ResolveCombination);
        }

        return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.RefillBoard);
    }

    /// <summary>
    /// Returns null in place of a state to end the flow: at once in standalone, otherwise on the
    /// next input press.
    /// </summary>
    private GameFlow.State moveCompUpdateEndOfLevelPopup()
    {
        if (StandAlone)
        {
            return null;
        }

        if (M3InputManager.GetInstance().GetInputPressed())
        {
            return null;
        }

        return moveCompFlow.GetState(MoveCompensationFlow.MoveCompState.EndOfLevelPopup);
    }

    /// <summary>
    /// Sends restart analytics while gameStats still holds the attempt's score and moves. It then
    /// resets objectives, the base scene and the farm values, and raises RestartLevel.
    /// </summary>
    public override void Restart()
    {
        if (!StandAlone)
        {
            string pubId = gamePUB != null && gamePUB.ActivePUB != null ? gamePUB.ActivePUB.GetFrameLabel(0) : null;
            int level = (pubId != null) ? gamePUB.ActivePUB.Level : 0;
            FarmCubeAnalytics.getInstance().PlayLevel(int.Parse(levelNumber), pubId, level, true, gameStats.Score, getMoveused(), levelData.movesAvailable);
        }

        resetObjectiveProgress();
        base.Restart();
        resetStartUpValues();
        if (RestartLevel != null)
        {
            RestartLevel();
        }
    }

    /// <summary>
    /// Resets per-attempt state. moveCountWhenWolfLastUpdated takes the current move count, so
    /// wolves wait for a new move, and FarmFrenzyEnd lets listeners drop any frenzy UI.
    /// </summary>
    private void resetStartUpValues()
    {
        pubActivationCounter = 0;
        winWaveState = FarmGameScene.WinWaveAnimationState.Off;
        totalMovesAdded = 0;
        moveUsedBeforeMoveCompensation = 0;
        upgradedCubeInfo.Clear();
        animalsBeingEatenByWolf.Clear();
        moveCountWhenWolfLastUpdated = gameStats.MoveUsed;
        gameboardUI.PauseButtonEnabled = true;
        FarmSoundManager.Instance.startMusic();
        if (StandAlone)
        {
            FarmCubes.getInstance().PubCenterController.ActivatePUB(m_StandalonePUBType);
        }

        gamePUB.Reset(this);
        if (StandAlone)
        {
            gamePUB.ActivePUB.UpgradeToLevel(m_StandalonePUBLevel);
            resetGUI();
        }

        if (FarmFrenzyEnd != null)
        {
            FarmFrenzyEnd();
        }
    }

    /// <summary>
    /// Takes purchased or debug moves back out of movesAvailable and clears objective progress.
    /// </summary>
    private void resetGUI()
    {
        ResetMoves(totalMovesAdded);
        resetObjectiveProgress();
    }

    /// <summary>
    /// Zeroes the stats and every collection counter and resets the objective UI. Dropping
    /// moveCompFlow makes the next clear build a fresh compensation flow.
    /// </summary>
    private void resetObjectiveProgress()
    {
        gameStats.Reset();
        foreach (FarmGameScene.AnimalCollectionData animalObjective in farmLevelData.collectAnimalObjectives)
        {
            animalObjective.Collected = 0;
        }

        foreach (FarmGameScene.EggcellentCollectionData eggcellentObjective in farmLevelData.collectEggcellentObjectives)
        {
            eggcellentObjective.Collected = 0;
        }

        gameboardUI.ResetObjectiveUI();
        moveCompFlow = null;
        failObjectives.Clear();
        failureObjectiveNames.Clear();
        levelObjectives.Clear();
    }

    /// <summary>
    /// Copies the selected FCLevelData into levelData and farmLevelData. Objective lists are cloned
    /// entry by entry with ConvertAll, so counting Collected during play leaves the selected
    /// level's lists untouched. A missing break list becomes empty, and the move limit comes from
    /// objConfig.
    /// </summary>
    protected override void setupSelectedLevelData()
    {
        base.setupSelectedLevelData();
        if (farmLevelData == null)
        {
            farmLevelData = new FarmGameScene.FarmLevelData();
        }

        FCLevelData fCLevelData = LevelDataManager.GetSelectedLevelData() as FCLevelData;
        levelNumber = fCLevelData.id.ToString();
        int[] breakObstaclesObjectives = fCLevelData.breakObstaclesObjectives ?? new int[0];
        levelData.breakObstaclesObjectives = new int[breakObstaclesObjectives.Length];
        Array.Copy(breakObstaclesObjectives, levelData.breakObstaclesObjectives, breakObstaclesObjectives.Length);
        levelData.collectObjectiveTile = fCLevelData.collectObjectiveTile;
        levelData.scoreObjective = fCLevelData.scoreObjective;
        levelData.movesAvailable = fCLevelData.objConfig;
        farmLevelData.collectCornObjective = fCLevelData.collectCornObjective;
        farmLevelData.collectWheatObjective = fCLevelData.collectWheatObjective;
        if (fCLevelData.collectAnimalObjectives == null)
        {
            farmLevelData.collectAnimalObjectives = new List<FarmGameScene.AnimalCollectionData>();
        }
        else
        {
            farmLevelData.collectAnimalObjectives = fCLevelData.collectAnimalObjectives.ConvertAll<FarmGameScene.AnimalCollectionData>((FarmGameScene.AnimalCollectionData input) => new FarmGameScene.AnimalCollectionData
            {
                Name = input.Name,
                Required = input.Required,
                Collected = input.Collected,
                Type = input.Type,
                Level = input.Level
            });
        }

        if (fCLevelData.collectEggcellentObjectives == null)
        {
            farmLevelData.collectEggcellentObjectives = new List<FarmGameScene.EggcellentCollectionData>();
        }
        else
        {
            farmLevelData.collectEggcellentObjectives = fCLevelData.collectEggcellentObjectives.ConvertAll<FarmGameScene.EggcellentCollectionData>((FarmGameScene.EggcellentCollectionData input) => new FarmGameScene.EggcellentCollectionData
            {
                Name = input.Name,
                Required = input.Required,
                Collected = input.Collected,
                Type = input.Type,
                AnyType = input.AnyType,
                EggcellentCount = input.EggcellentCount
            });
        }
    }

    protected override void Update()
    {
        base.Update();
        // The countdown runs every frame, and the check below is true only on the frame it crosses
        // zero. With 0.01 s left and a 0.016 s frame, the value becomes -0.006 while the previous
        // value 0.01 was positive, so the icon spawns once. First needs a cube prefab of
        // lastExplodedCubeType.
        eggcellentDelay -= M3Time.deltaTime;
        // The end of the eggcellent delay lays the frenzy's egg: the chain animal's icon flies from
        // the frenzy effect's spot to the egg goals.
        if (eggcellentDelay <= 0f && eggcellentDelay + M3Time.deltaTime > 0f)
        {
            AnimalCube chainCube = cubePrefabs.First(p => p.GetComponent<Cube>().Type == lastExplodedCubeType).GetComponent<AnimalCube>();
            spawnCollectIcon(chainCube.CollectPrefab, new Vector3((base.BoardWidth - 1) / 2f, -(base.BoardHeight - 2) / 2f, zForCollectIcon));
        }
        // Escape asks to leave only when no popup is open and the level is not cleared.
        if (Input.GetKeyDown(KeyCode.Escape) && !PopupManager.PopupsArePresent && !LevelCleared())
        {
            BackConfirmPopup.BackParams param = new BackConfirmPopup.BackParams();
            param.LevelNumber = LevelDataManager.GetSelectedLevelData().id;
            param.MovesUsed = getMoveused();
            param.MovesConstraint = getMovesConstraint();
            PopupManager.SpawnPopup(PopupType.BackConfirmPopup, param, null);
        }
    }

    /// <summary>
    /// Moves a tile's cube and blocker to lower z (highlight) or back, spawns a glow behind the
    /// tile when highlighting, and moves a live objective tile too. When both a cube and a blocker
    /// exist, the glow uses the blocker's position, since it is read last.
    /// </summary>
    private void highlightTile(GameTile<Transform> gameTile, bool highlight = true)
    {
        Tile tile;
        Cube cube = GameScene.GetCubeFromGameTile(gameTile, 1, out tile);
        Cube blocker = GameScene.GetCubeFromGameTile(gameTile, 0);
        Vector3 position = Vector3.zero;
        float zDirection = 1f;
        if (highlight)
        {
            zDirection = -1f;
        }

        if (cube != null)
        {
            position = cube.transform.position;
            cube.transform.position = new Vector3(position.x, position.y, position.z + Z_FOR_HIGHLIGHT_OFFSET * zDirection);
        }

        if (blocker != null)
        {
            position = blocker.transform.position;
            blocker.transform.position = new Vector3(position.x, position.y, position.z + Z_FOR_HIGHLIGHT_OFFSET * zDirection);
        }

        // position stays zero when the tile holds neither a cube nor a blocker, so an empty tile
        // gets no glow.
        if (position != Vector3.zero)
        {
            position.z = Z_FOR_HIGHLIGHT_GLOW;
            if (highlight)
            {
                Transform glow = UnityEngine.Object.Instantiate(fxPrefabs[HighlightBackGlow], position, Quaternion.identity) as Transform;
                glow.parent = highlightHolder;
            }
        }

        FarmObjectiveTile farmObjectiveTile = tile as FarmObjectiveTile;
        if (farmObjectiveTile == null || farmObjectiveTile.Level == 0)
        {
            return;
        }

        position = farmObjectiveTile.transform.position;
        farmObjectiveTile.transform.position = new Vector3(position.x, position.y, position.z + Z_FOR_HIGHLIGHT_OFFSET * zDirection);
    }

    /// <summary>
    /// With highlight true, every tile that passes tileValidationDelegate is raised and a dark mask
    /// goes behind them; the delegate must not be null in that case. With false, the same tiles are
    /// lowered and the holder is destroyed along with its glows and mask.
    /// </summary>
    public void SetTilesForHighlighting(bool highlight, Func<GameTile<Transform>, object, bool> tileValidationDelegate = null)
    {
        if (!highlight)
        {
            foreach (GameTile<Transform> highlightedTile in tilesToHighlight)
            {
                highlightTile(highlightedTile, false);
            }

            tilesToHighlight.Clear();
            UnityEngine.Object.Destroy(highlightHolder.gameObject);
            highlightHolder = null;
            return;
        }

        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            if (tileValidationDelegate(gameTile, null))
            {
                tilesToHighlight.Add(gameTile);
                highlightTile(gameTile, true);
            }
        }

        // Vector3.back is (0, 0, -1), so subtracting it puts the mask at a z one unit greater than
        // the holder's.
        Transform mask = UnityEngine.Object.Instantiate(fxPrefabs[blackMaskWhileHighlighting], highlightHolder.transform.position - Vector3.back, Quaternion.identity) as Transform;
        mask.parent = highlightHolder;
    }

    /// <summary>
    /// Debug builds show god-mode buttons laid out for 768 by 1024 and scaled to the screen, so a
    /// 1536 by 2048 screen doubles them. Every action button except 1 Move closes god mode. The
    /// stats overlay below shows only when EnableDebugGUI is set.
    /// </summary>
    protected override void OnGUI()
    {
        if (Debug.isDebugBuild)
        {
            float scaleY = Screen.height / 1024f;
            float scaleX = Screen.width / 768f;
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scaleX, scaleY, 1f));
            if (GUI.Button(new Rect(40f, 940f, 70f, 70f), "God Mode"))
            {
                godMode = true;
            }

            if (godMode)
            {
                if (GUI.Button(new Rect(120f, 950f, 60f, 60f), "Shuffle"))
                {
                    forceShuffleBoard();
                    godMode = false;
                }
                else if (GUI.Button(new Rect(190f, 950f, 60f, 60f), "Lose"))
                {
                    forceLoseGame();
                    godMode = false;
                }
                else if (GUI.Button(new Rect(260f, 950f, 60f, 60f), "Win1"))
                {
                    forceWinGame(1);
                    godMode = false;
                }
                else if (GUI.Button(new Rect(330f, 950f, 60f, 60f), "Win2"))
                {
                    forceWinGame(2);
                    godMode = false;
                }
                else if (GUI.Button(new Rect(400f, 950f, 60f, 60f), "Win3"))
                {
                    forceWinGame(3);
                    godMode = false;
                }
                else if (GUI.Button(new Rect(470f, 950f, 60f, 60f), "Activate"))
                {
                    godMode = false;
                    gamePUB.DebugFillBar(100);
                    if (BeginWaitForUserAction != null)
                    {
                        BeginWaitForUserAction();
                    }
                }
                else if (GUI.Button(new Rect(540f, 950f, 60f, 60f), "Partial"))
                {
                    godMode = false;
                    gamePUB.DebugFillBar(99);
                }
                else if (GUI.Button(new Rect(610f, 950f, 60f, 60f), "1 Move"))
                {
                    // Leaves exactly one move: with 12 left, AddMoves(-11) brings the count to 1
                    // and lowers totalMovesAdded by 11.
                    AddMoves(-(GetMovesLeft() - 1));
                }
            }
        }

        if (!EnableDebugGUI)
        {
            return;
        }

        base.OnGUI();
        statsTextStyle.fontSize = 15;
        statsTextStyle.alignment = TextAnchor.UpperLeft;
        // Corn and wheat progress use the same counts as the objective checks.
        GUI.Label(new Rect(20f, 80f, 100f, 50f), new GUIContent("Corn Collected: " + CountCollectedCorn() + "/" + farmLevelData.collectCornObjective + "\nWheat Collected: " + CountCollectedWheat() + "/" + farmLevelData.collectWheatObjective), statsTextStyle);
        int labelY = 120;
        foreach (FarmGameScene.AnimalCollectionData animalObjective in farmLevelData.collectAnimalObjectives)
        {
            GUI.Label(new Rect(20f, labelY, 100f, 50f), new GUIContent(animalObjective.Name + " Lvl " + animalObjective.Level + ": " + animalObjective.Collected + "/" + animalObjective.Required), statsTextStyle);
            labelY += 18;
        }

        foreach (FarmGameScene.EggcellentCollectionData eggcellentObjective in farmLevelData.collectEggcellentObjectives)
        {
            GUI.Label(new Rect(20f, labelY, 100f, 50f), new GUIContent(eggcellentObjective.Name + " Eggcellent x " + eggcellentObjective.EggcellentCount + ": " + eggcellentObjective.Collected + "/" + eggcellentObjective.Required), statsTextStyle);
            labelY += 18;
        }
    }

    /// <summary>
    /// Serialises level, farm and tutorial data together as one SaveData object; loadLevelData
    /// reads the same shape back.
    /// </summary>
    public override void writeLevelData(JsonWriter writer, GameScene gameScene)
    {
        saveData = new FarmGameScene.SaveData();
        saveData.levelData = levelData;
        saveData.farmLevelData = farmLevelData;
        saveData.farmTutorialData = farmTutorialData;
        writer.Write(saveData);
    }

    protected override void loadLevelData()
    {
        saveData = GameBoardData.LoadFromJsonFile<FarmGameScene.SaveData>(base.LevelName);
        levelData = saveData.levelData;
        farmLevelData = saveData.farmLevelData;
        farmTutorialData = saveData.farmTutorialData;
    }

    /// <summary>
    /// Copies saved board data into a level record. Without star requirements, only the first score
    /// target is set. If the record has fewer targets than the save, the list is replaced;
    /// otherwise the first N are overwritten, so targets [100, 200, 300] with requirements [150,
    /// 250] become [150, 250, 300].
    /// </summary>
    protected override void updateLevelDataFromBoardData(LevelData lvlData, object boardData)
    {
        base.updateLevelDataFromBoardData(lvlData, boardData);
        FarmGameScene.SaveData saveData = (FarmGameScene.SaveData)boardData;
        if (saveData.levelData.starsRequirements == null)
        {
            Debug.LogWarning("Missing Stars Requirements");
            lvlData.scoreTarget[0] = saveData.levelData.scoreObjective;
        }
        else if (lvlData.scoreTarget.Count < saveData.levelData.starsRequirements.Length)
        {
            lvlData.scoreTarget = new List<int>(saveData.levelData.starsRequirements);
        }
        else
        {
            for (int i = 0; i < saveData.levelData.starsRequirements.Length; i++)
            {
                lvlData.scoreTarget[i] = saveData.levelData.starsRequirements[i];
            }
        }

        lvlData.objConfig = saveData.levelData.movesAvailable;
        // Missing cube objectives become one zero per cube prefab.
        lvlData.targetNumber = (saveData.levelData.collectCubesObjectives ?? Enumerable.Repeat<int>(0, this.cubePrefabs.Length)).ToList();
        FCLevelData fCLevelData = lvlData as FCLevelData;
        // Break objectives are padded with zeros to one per obstacle prefab, so 5 prefabs and 3
        // saved entries gain 2 zeros. If either side is missing, the list becomes all zeros.
        if (saveData.levelData.breakObstaclesObjectives == null || fCLevelData.breakObstaclesObjectives == null)
        {
            fCLevelData.breakObstaclesObjectives = new int[obstaclePrefabs.Length];
        }
        else
        {
            int missingCount = obstaclePrefabs.Length - fCLevelData.breakObstaclesObjectives.Length;
            if (missingCount > 0)
            {
                List<int> paddedObjectives = new List<int>(fCLevelData.breakObstaclesObjectives);
                paddedObjectives.AddRange(new List<int>(new int[missingCount]));
                fCLevelData.breakObstaclesObjectives = paddedObjectives.ToArray();
            }
        }

        fCLevelData.scoreObjective = saveData.levelData.scoreObjective;
        fCLevelData.collectObjectiveTile = saveData.levelData.collectObjectiveTile;
        // Saves without farm data leave the record's farm objectives as they were.
        if (saveData.farmLevelData == null)
        {
            return;
        }

        fCLevelData.collectCornObjective = saveData.farmLevelData.collectCornObjective;
        fCLevelData.collectWheatObjective = saveData.farmLevelData.collectWheatObjective;
        fCLevelData.collectAnimalObjectives = saveData.farmLevelData.collectAnimalObjectives;
        fCLevelData.collectEggcellentObjectives = saveData.farmLevelData.collectEggcellentObjectives;
    }

    public override void UpdateLevelDataPack()
    {
    }

    /// <summary>
    /// Runs on entering ResolveCombination. Coming from ProcessInput, it marks a finished player
    /// move and resets escalation; coming from RefillBoard, it deepens escalation. In both cases
    /// one max-level cube may explode and combine-radius blockers break.
    /// </summary>
    protected override void resolveCombinationTransitionCallback(GameFlow.State fromState)
    {
        base.resolveCombinationTransitionCallback(fromState);
        if (fromState.Id == (int)Match3Flow.GameState.ProcessInput)
        {
            if (MoveComplete != null)
            {
                MoveComplete();
            }

            EscalationLevel = 0;
            adjustCubeSpeed();
        }
        else if (fromState.Id == (int)Match3Flow.GameState.RefillBoard)
        {
            EscalationLevel++;
        }

        explodeAnimalCubesAtMaxLevel();
        breakBlockerByCombineRadius();
    }

    /// <summary>
    /// Compensation-flow entry into resolution: the same explosion and blocker steps, without move
    /// events or escalation.
    /// </summary>
    private void moveCompResolveCombinationTransitionCallback(GameFlow.State fromState)
    {
        explodeAnimalCubesAtMaxLevel();
        breakBlockerByCombineRadius();
    }

    private void waitForUserInputExitTransitionCallback(GameFlow.State toState)
    {
        // Leaving input wait for ResolveBooster keeps the booster activation available. Any other target
        // state revokes it.
        if (toState.Id != (int)Match3Flow.GameState.ResolveBooster && EndWaitForUserAction != null)
        {
            EndWaitForUserAction();
        }
    }

    /// <summary>
    /// Runs on each entry to input wait. The booster may now activate, a finished chain of two or
    /// more steps is reported and chainCount restarts, and wolves act once per new move. A player
    /// out of moves outside standalone is offered five more moves.
    /// </summary>
    protected override void waitForUserInputTransitionCallback(GameFlow.State fromState)
    {
        if (fromState.Id == (int)Match3Flow.GameState.ProcessInput)
        {
            FarmSoundManager.Instance.Play("CubeDeselect".GetHashCode());
        }
        base.waitForUserInputTransitionCallback(fromState);

        if (BeginWaitForUserAction != null)
        {
            BeginWaitForUserAction();
        }

        if (chainCount >= 2)
        {
            FarmCubeAnalytics.getInstance().ChainCreated(chainType, chainCount);
        }

        chainCount = 0;
        int wolfCount = getWolfCount();
        if (wolfCount > 0 && moveCountWhenWolfLastUpdated < gameStats.MoveUsed)
        {
            moveCountWhenWolfLastUpdated = gameStats.MoveUsed;
            updateWolf();
        }

        if (OutOfMoves() && !LevelCleared() && !StandAlone)
        {
            PopupManager.SpawnPopup(PopupType.BuyPlusFiveMovesPopup, this.generateLoseParams(), new Action<SwfPopup, Dictionary<string, string>>(this.OnBuyPlusFiveMovesReturned));
            // Rebuilds levelObjectives now, before the percentage methods used on losing read it.
            GetLevelObjectives();
        }

        if (forceLose)
        {
            PopupManager.SpawnPopup(PopupType.LosePopUp, this.generateLoseParams(), new Action<SwfPopup, Dictionary<string, string>>(this.OnWinOrLoseDismissed));
            forceLose = false;
        }
    }

    /// <summary>
    /// Builds the lose popup parameters; checkFailObjectives recomputes the failed lists at this
    /// moment.
    /// </summary>
    private LoseScreenPopup.LoseParams generateLoseParams()
    {
        return new LoseScreenPopup.LoseParams
        {
            LevelNumber = int.Parse(this.levelNumber),
            failureObjectiveNames = this.checkFailObjectives()
        };
    }

    /// <summary>
    /// With tutorial segments active outside standalone, input that the tutorial rejects keeps the
    /// state in ProcessInput.
    /// </summary>
    protected override GameFlow.State updateProcessInputCallback()
    {
        if (farmTutorialController == null || farmTutorialData == null || !farmTutorialController.HaveTutorialSegments())
        {
            return base.updateProcessInputCallback();
        }

        Vector2 inputPosition = getInputPosition();
        if (!StandAlone && farmTutorialController.IsWaitingForValidInput(inputPosition))
        {
            return gameFlow.GetState(Match3Flow.GameState.ProcessInput);
        }

        return base.updateProcessInputCallback();
    }

    /// <summary>
    /// Records a win outside standalone. It sends a new-level event if this level was the last
    /// unlocked, otherwise a replay event with the level id. Then come the high score, the
    /// next-level unlock, LevelComplete, the win popup and one heart.
    /// </summary>
    private void processLevelComplete()
    {
        if (StandAlone)
        {
            return;
        }

        int id = LevelDataManager.GetSelectedLevelData().id;
        if (UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false) == id)
        {
            FarmEventCenter.SubmitEvent(FarmEvent.ClearLevelNew, null);
            UserItemHandler.GetInstance().Controller.IsJustPassLevel = true;
        }
        else
        {
            FarmEventCenter.SubmitEvent(FarmEvent.ClearLevelOld, new int[]
            {
                id
            });
        }

        UserProgressHandler.GetInstance().Controller.SetLevelHighScore(id, CalculateScore(), false);
        UserProgressHandler.GetInstance().Controller.UnlockNextLevel(id);
        if (LevelComplete != null)
        {
            LevelComplete();
        }

        displayWinPopup();
        UserItemHandler.GetInstance().Controller.AddHeart(1u);
    }

    /// <summary>
    /// Holds in InitializeBoard until the preset levels are applied. Once they are, a base result
    /// of ResolveCombination goes to Briefing first, so the goal reminder shows before any cascade.
    /// </summary>
    protected override GameFlow.State initializeBoardUpdateCallback()
    {
        GameFlow.State state = base.initializeBoardUpdateCallback();
        if (preUpgradeCubes())
        {
            if (state.Id == (int)Match3Flow.GameState.ResolveCombination)
            {
                return gameFlow.GetState(Match3Flow.GameState.Briefing);
            }

            return state;
        }

        return gameFlow.GetState(Match3Flow.GameState.InitializeBoard);
    }

    public override void ExitLevel()
    {
    }

    protected override void initializeBoardTransitionCallback(GameFlow.State fromState)
    {
        base.initializeBoardTransitionCallback(fromState);
    }

    /// <summary>
    /// Without tutorial segments any swipe is allowed; otherwise the tutorial decides per tile.
    /// </summary>
    protected override bool shouldSwipe(int x, int y)
    {
        if (farmTutorialController == null || farmTutorialData == null || !farmTutorialController.HaveTutorialSegments())
        {
            return true;
        }

        return farmTutorialController.IsValid(new Vector2((float)x, (float)y));
    }

    /// <summary>
    /// Adds one line per farm objective with a positive target, then the base objectives.
    /// </summary>
    public override void FillObjectivesStats(List<GameScene.ObjectiveData> Objectives)
    {
        int collectedCorn = CountCollectedCorn();
        int collectCornObjective = farmLevelData.collectCornObjective;
        if (collectCornObjective > 0)
        {
            GameScene.ObjectiveData cornStats = new GameScene.ObjectiveData();
            cornStats.iCollected = collectedCorn;
            cornStats.iRequired = collectCornObjective;
            cornStats.sName = "Corn collected";
            Objectives.Add(cornStats);
        }

        int collectedWheat = CountCollectedWheat();
        int collectWheatObjective = farmLevelData.collectWheatObjective;
        if (collectWheatObjective > 0)
        {
            GameScene.ObjectiveData wheatStats = new GameScene.ObjectiveData();
            wheatStats.iCollected = collectedWheat;
            wheatStats.iRequired = collectWheatObjective;
            wheatStats.sName = "Wheat collected";
            Objectives.Add(wheatStats);
        }

        foreach (FarmGameScene.AnimalCollectionData animalObjective in farmLevelData.collectAnimalObjectives)
        {
            int iCollected = animalObjective.Collected;
            int required = animalObjective.Required;
            if (required > 0)
            {
                GameScene.ObjectiveData animalStats = new GameScene.ObjectiveData();
                animalStats.iCollected = iCollected;
                animalStats.iRequired = required;
                animalStats.sName = animalObjective.Name + " collected";
                Objectives.Add(animalStats);
            }
        }

        foreach (FarmGameScene.EggcellentCollectionData eggcellentObjective in farmLevelData.collectEggcellentObjectives)
        {
            int iCollected = eggcellentObjective.Collected;
            int required = eggcellentObjective.Required;
            if (required > 0)
            {
                GameScene.ObjectiveData eggcellentStats = new GameScene.ObjectiveData();
                eggcellentStats.iCollected = iCollected;
                eggcellentStats.iRequired = required;
                eggcellentStats.sName = eggcellentObjective.Name + " collected";
                Objectives.Add(eggcellentStats);
            }
        }

        base.FillObjectivesStats(Objectives);
    }

    /// <summary>
    /// Decides each frame what input wait leads to, in this order: tutorial steps, pause or frenzy
    /// hold, tutorial input filter, music restore, level-cleared compensation, out of moves, wolf
    /// animation, booster, falling cubes, forced loss, and finally the base input handling.
    /// </summary>
    protected override GameFlow.State updateWaitForUserInputCallback()
    {
        if (!StandAlone && farmTutorialController.IsReadyToAdvance() && farmFrenzyEffectObject == null)
        {
            farmTutorialController.AdvanceTutorial();
        }

        if (!StandAlone && farmTutorialController.CanShowTutorial())
        {
            farmTutorialController.ProcessTutorialInput();
        }

        if (paused || (farmFrenzyEffectObject != null && farmFrenzyEffectObject.gameObject.activeSelf))
        {
            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        }

        Vector2 inputPosition = getInputPosition();
        if (!StandAlone && farmTutorialController.ShouldIgnoreInput(inputPosition))
        {
            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        }

        if (farmFrenzyEffectObject == null || !farmFrenzyEffectObject.gameObject.activeSelf)
        {
            FarmSoundManager.Instance.undampMusic();
        }

        // Once the level is cleared, the scene stays in WaitForUserInput and drives moveCompFlow
        // each frame. When that flow ends, standalone records the clear and restarts; otherwise
        // ExitLevel runs.
        if (LevelCleared() && (farmFrenzyEffectObject == null || !farmFrenzyEffectObject.gameObject.activeSelf))
        {
            if (StandAlone)
            {
                if (EndWaitForUserAction != null)
                {
                    EndWaitForUserAction();
                }

                if (moveCompFlow == null)
                {
                    initMoveCompensation();
                }

                if (!moveCompFlow.Update())
                {
                    OnLevelCleared();
                    Restart();
                }
            }
            else
            {
                if (EndWaitForUserAction != null)
                {
                    EndWaitForUserAction();
                }

                if (moveCompFlow == null)
                {
                    initMoveCompensation();
                }

                if (!moveCompFlow.Update())
                {
                    ExitLevel();
                }
            }

            return base.gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        }

        // Out of moves: standalone restarts at once; otherwise the buy-moves popup spawned on the
        // transition decides what happens.
        if (OutOfMoves())
        {
            if (StandAlone)
            {
                OnNoMoreMoves();
                Restart();
            }

            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        }

        if (animalsBeingEatenByWolf.Count > 0)
        {
            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        }

        if (gamePUB.PUBInProgress())
        {
            return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
        }

        // updateCubesFall counts the cubes that still have room to fall; any such cube means a
        // refill is due before input.
        tileMoveCount = 0;
        updateCubesFall(countMoveTileCallback);
        if (tileMoveCount > 0)
        {
            noMoreMoves = false;
            return gameFlow.GetState(Match3Flow.GameState.RefillBoard);
        }

        if (forceLose)
        {
            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        return base.updateWaitForUserInputCallback();
    }

    /// <summary>
    /// Handles the booster state. It waits while cubes move. During target pick, a press on a valid
    /// board tile is passed on as the target and any selection is dropped. An applied booster is
    /// counted and acknowledged. When the booster finishes, the board resolves.
    /// </summary>
    private GameFlow.State PUBUpdateCallback()
    {
        if (isCubesMoving())
        {
            return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
        }

        Vector2 inputPosition = getInputPosition();
        if (gamePUB.PUBInProgress())
        {
            if (gamePUB.PUBState == GamePUB.GamePUBState.WaitForTargetPick)
            {
                bool inputPressed = M3InputManager.GetInstance().GetInputPressed();
                if (inputPressed)
                {
                    int x = (int)inputPosition.x;
                    int y = (int)inputPosition.y;
                    pickedGameTile = null;
                    if (gameBoard.IsPositionValid(x, y))
                    {
                        gamePUB.PickTarget(x, y);
                    }
                }
            }
            else if (gamePUB.PUBState == GamePUB.GamePUBState.PUBApplied)
            {
                pubActivationCounter++;
                gamePUB.PUBApplyComplete();
            }

            return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
        }

        return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
    }

    /// <summary>
    /// Adds farm steps to resolution, and projectiles move every frame. When the base step would
    /// leave, pending bombs spawn first and resolution continues. It also holds while projectiles
    /// fly, while another max-level cube explodes, and while a frenzy plays with WaitforFarmFrenzy
    /// set.
    /// </summary>
    protected override GameFlow.State updateResolveCombinationCallback()
    {
        updateProjectiles();
        GameFlow.State state = base.updateResolveCombinationCallback();
        if (state != gameFlow.GetState(Match3Flow.GameState.ResolveCombination) && cubeExplosionLookup.Count > 0)
        {
            spawnAllPendingBombs();
            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        if (upgradeProjectiles.Count > 0)
        {
            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        if (state == gameFlow.GetState(Match3Flow.GameState.WaitForUserInput) && explodeAnimalCubesAtMaxLevel())
        {
            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        if (state == gameFlow.GetState(Match3Flow.GameState.WaitForUserInput) && farmFrenzyEffectObject != null && farmFrenzyEffectObject.gameObject.activeSelf && WaitforFarmFrenzy)
        {
            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        return state;
    }

    /// <summary>
    /// Entering briefing from InitializeBoard outside standalone shows the goal reminder and starts
    /// the level analytics.
    /// </summary>
    protected void briefingTransitionCallback(GameFlow.State fromState)
    {
        if (StandAlone)
        {
            return;
        }

        // The goal reminder is shown once, on entering briefing from InitializeBoard, and the level-start
        // analytics go with it.
        if (fromState.Id == (int)Match3Flow.GameState.InitializeBoard && !StandAlone && goalReminderPopup == null)
        {
            goalReminderPopup = PopupManager.SpawnPopup(PopupType.GoalReminderPopup, levelNumber, null);
            FarmCubeAnalytics.getInstance().FinishLoading();
            FarmCubeAnalytics.getInstance().StartOrEnterLevel(int.Parse(levelNumber), false);
        }
    }

    /// <summary>
    /// Leaves briefing for ResolveCombination once the reminder has loaded and finished, or at once
    /// in standalone.
    /// </summary>
    protected GameFlow.State briefingUpdateCallback()
    {
        if (StandAlone || (goalReminderPopup != null && goalReminderPopup.IsLoaded && goalReminderPopup.IsEnd()))
        {
            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        return gameFlow.GetState(Match3Flow.GameState.Briefing);
    }

    /// <summary>
    /// Objective types are resolved from their names right after the board exists.
    /// </summary>
    protected override void createGameBoard()
    {
        base.createGameBoard();
        setupCollectionData();
    }

    protected override void setupStartingCubes()
    {
        base.setupStartingCubes();
        setupHayBlockers();
    }

    /// <summary>
    /// Links each hay blocker to the animal under it and hides that animal.
    /// </summary>
    private void setupHayBlockers()
    {
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            HayBlocker hayBlocker = GameScene.GetCubeFromGameTile(current, 0) as HayBlocker;
            if (!hayBlocker)
            {
                continue;
            }

            AnimalCube animal = GameScene.GetCubeFromGameTile(current, 1) as AnimalCube;
            hayBlocker.animal = animal;
            hayBlocker.ShowAnimal(false);
        }
    }

    /// <summary>
    /// Applies preset levels and reports whether the board already matches them. It returns false
    /// while any preset cube moves or upgrades, or when one had to start upgrading during this
    /// call, so the caller retries next frame. Tiles preset to 1 are skipped, and every other
    /// preset tile must hold an animal. A cube preset to 3 at level 1 starts Upgrade(3) and returns
    /// false; once it reaches 3, the result is true.
    /// </summary>
    private bool preUpgradeCubes()
    {
        if (cubesLevelIndexData == null)
        {
            return true;
        }

        bool result = true;
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            int x = (int)current.X;
            int y = (int)current.Y;
            int presetLevel = cubesLevelIndexData[y, x];
            if (presetLevel != 1)
            {
                AnimalCube animalCube = GameScene.GetCubeFromGameTile(current, 1) as AnimalCube;
                if (animalCube.IsMoving || animalCube.IsUpgrading)
                {
                    result = false;
                }
                else if (animalCube.Level != presetLevel)
                {
                    result = false;
                    animalCube.Upgrade(presetLevel, null, 0f);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Animal objectives always take their type from the name; egg objectives do so only when they
    /// are not AnyType.
    /// </summary>
    private void setupCollectionData()
    {
        foreach (FarmGameScene.AnimalCollectionData animalObjective in farmLevelData.collectAnimalObjectives)
        {
            animalObjective.Type = getCubeTypeFromName(animalObjective.Name);
        }

        foreach (FarmGameScene.EggcellentCollectionData eggcellentObjective in farmLevelData.collectEggcellentObjectives)
        {
            if (!eggcellentObjective.AnyType)
            {
                eggcellentObjective.Type = getCubeTypeFromName(eggcellentObjective.Name);
            }
        }
    }

    /// <summary>
    /// Each wolf on the board tries to eat one neighbour.
    /// </summary>
    private void updateWolf()
    {
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            WolfCube wolfCube = GameScene.GetCubeFromGameTile(current, 1) as WolfCube;
            if (!(wolfCube == null))
            {
                wolfEatRandomAnimal(current);
            }
        }
    }

    /// <summary>
    /// A neighbour is edible when it is not already being eaten, holds an animal and has no blocker
    /// on layer 0. No wall may separate it from the wolf, unless the wolf can cross walls.
    /// </summary>
    private bool isEdibleByWolf(GameTile<Transform> wolfTile, GameTile<Transform> victimTile)
    {
        if (animalsBeingEatenByWolf.Contains(victimTile))
        {
            return false;
        }

        AnimalCube animalCube = GameScene.GetCubeFromGameTile(victimTile, 1) as AnimalCube;
        Blocker blocker = GameScene.GetCubeFromGameTile(victimTile, 0) as Blocker;
        if (animalCube == null || blocker != null)
        {
            return false;
        }

        WolfCube wolfCube = GameScene.GetCubeFromGameTile(wolfTile, 1) as WolfCube;
        return !(!wolfCube.CanCrossWalls && wallGrid.GetWallInBetween((int)wolfTile.X, (int)wolfTile.Y, (int)victimTile.X, (int)victimTile.Y) != Wall.Dir.None);
    }

    private void wolfEatRandomAnimal(GameTile<Transform> wolfGameTile)
    {
        int x = (int)wolfGameTile.X;
        int y = (int)wolfGameTile.Y;
        // topLevel starts at 0, so any edible animal raises it in the first pass.
        int topLevel = 0;
        int topLevelCount = 0;
        foreach (GameTile<Transform> neighbour in gameBoard.AdjacentTiles(x, y))
        {
            if (!isEdibleByWolf(wolfGameTile, neighbour))
            {
                continue;
            }

            AnimalCube animalCube = GameScene.GetCubeFromGameTile(neighbour, 1) as AnimalCube;
            if (animalCube.Level > topLevel)
            {
                topLevel = animalCube.Level;
                topLevelCount = 1;
            }
            else if (animalCube.Level == topLevel)
            {
                topLevelCount++;
            }
        }

        // A victim is picked uniformly among the edible neighbours that share the highest level.
        // With two level‑3 neighbours, each has a 50% chance. With no edible neighbour,
        // topLevelCount is 0, Range(0, 0) gives 0, the second loop finds nothing, and nothing is eaten.
        int chosenIndex = UnityEngine.Random.Range(0, topLevelCount);
        int candidateIndex = 0;
        foreach (GameTile<Transform> neighbour in gameBoard.AdjacentTiles(x, y))
        {
            if (!isEdibleByWolf(wolfGameTile, neighbour))
            {
                continue;
            }

            AnimalCube animalCube = GameScene.GetCubeFromGameTile(neighbour, 1) as AnimalCube;
            // Only neighbours at the top level counted above are candidates. candidateIndex counts
            // them until the randomly chosen one is reached.
            if (animalCube.Level < topLevel)
            {
                continue;
            }

            if (chosenIndex != candidateIndex)
            {
                candidateIndex++;
            }
            else
            {
                WolfCube wolfCube = GameScene.GetCubeFromGameTile(wolfGameTile, 1) as WolfCube;
                // The wolf and its victim move toward lower z for the animation;
                // killAnimalByWolfCallback resets both offsets.
                offsetZOrder(wolfGameTile, 1, -1f);
                offsetZOrder(neighbour, 1, -2f);
                wolfCube.EatAnimal(wolfGameTile, neighbour, new WolfCube.SwallowVictimDelegate(wolfSwallowAnimalCallback), new WolfCube.KillVictimDelegate(killAnimalByWolfCallback));
                // The victim stays listed until the kill callback, which holds input and stops
                // another wolf from choosing it.
                animalsBeingEatenByWolf.Add(neighbour);
                return;
            }
        }
    }

    private void wolfSwallowAnimalCallback(GameTile<Transform> wolfGameTile, GameTile<Transform> victimGameTile)
    {
        AnimalCube animalCube = GameScene.GetCubeFromGameTile(victimGameTile, 1) as AnimalCube;
        animalCube.IsHidden = true;
    }

    /// <summary>
    /// Finishes the meal. The wolf object moves onto the victim's tile, the victim is killed and
    /// despawned, and the wolf's old tile is left empty for the next refill.
    /// </summary>
    private void killAnimalByWolfCallback(GameTile<Transform> wolfGameTile, GameTile<Transform> victimGameTile)
    {
        animalsBeingEatenByWolf.Remove(victimGameTile);
        offsetZOrder(wolfGameTile, 1, 0f);
        offsetZOrder(victimGameTile, 1, 0f);
        Tile victimTile = GameScene.GetTileFromObject(victimGameTile.UserData);
        Transform victimObject = victimTile.GetObject(1);
        Tile wolfTile = GameScene.GetTileFromObject(wolfGameTile.UserData);
        Transform wolfObject = wolfTile.GetObject(1);
        wolfObject.position = victimObject.position;
        AnimalCube animalCube = GameScene.GetCubeFromObject(victimObject) as AnimalCube;
        animalCube.Kill();
        despawnCube(victimObject, victimTile, 1);
        wolfTile.SetObject(null, 1);
        victimTile.SetObject(wolfObject, 1);
    }

    /// <summary>
    /// Combines a cube. It starts the combine and adds normal or egg score. It collects the
    /// objective tile under the cube unless mud covers it, counts the cube toward animal
    /// objectives, and then raises CubeCollect.
    /// </summary>
    public void CombineCube(Tile tile, AnimalCube cube, bool fromBomb, bool fromEggcellent, float combineDelay = 0.5f, bool UseAbsoluteValuesForTilePosition = false)
    {
        cube.Combine(combineDelay);
        gameStats.TrackScore(fromEggcellent ? cube.ScoreForEggcellent : cube.Score);
        Debug.Log((int)tile.transform.position.x + "," + (int)tile.transform.position.y);
        int x;
        int y;
        // Tile transform x and y give the board index; with UseAbsoluteValuesForTilePosition, a
        // tile at (3, -5) reads as (3, 5).
        if (!UseAbsoluteValuesForTilePosition)
        {
            x = (int)tile.transform.position.x;
            y = (int)tile.transform.position.y;
        }
        else
        {
            x = Math.Abs((int)tile.transform.position.x);
            y = Math.Abs((int)tile.transform.position.y);
        }

        GameTile<Transform> gameTile = gameBoard[x, y];
        MudBlocker mudBlocker = GameScene.GetCubeFromGameTile(gameTile, 0) as MudBlocker;
        if (mudBlocker == null)
        {
            collectTile(tile, true, fromBomb, combineDelay);
        }

        foreach (FarmGameScene.AnimalCollectionData current in farmLevelData.collectAnimalObjectives)
        {
            // An animal counts when its type matches and its level is at least the objective's.
            // Objectives already met take the second branch on every combine, whatever the type,
            // so Collected can pass Required while Completed stays true.
            if (cube.Type == current.Type && cube.Level >= current.Level && current.Collected < current.Required)
            {
                Vector3 position = tile.transform.position;
                // The icon's start y is made non-positive, so the icon starts at or below y = 0 in
                // world space.
                position.y = ((position.y >= 0f) ? (-position.y) : position.y);
                position.z = zForCollectIcon;
                current.Collected++;
                StartCoroutine(animateToObjective(cube.CollectPrefab, current, position, cube.Level));
            }
            else if (current.Collected >= current.Required)
            {
                current.Collected++;
            }
        }

        if (CubeCollect != null)
        {
            CubeCollect(cube.Type, cube.Level);
        }

        FarmEventCenter.SubmitCubeEvent(cube.Type, cube.Level);
    }

    /// <summary>
    /// Lays eggs after a frenzy. Each unfinished egg objective for the chain type, or for any type,
    /// gains one, and an icon flies toward the slot of the first egg objective in the list.
    /// Objectives already met are incremented too.
    /// </summary>
    public void spawnCollectIcon(UnityEngine.Object prefab, Vector3 startPosition)
    {
        foreach (FarmGameScene.EggcellentCollectionData current in farmLevelData.collectEggcellentObjectives)
        {
            if ((current.Type == chainType || current.AnyType) && current.Collected < current.Required)
            {
                current.Collected++;
                StartCoroutine(animateToObjective(prefab, farmLevelData.collectEggcellentObjectives.First<FarmGameScene.EggcellentCollectionData>(), startPosition, 0));
            }
            else if (current.Collected >= current.Required)
            {
                current.Collected++;
            }
        }
    }

    /// <summary>
    /// Flies a collect icon from spawnPos to the objective slot for this collection. A positive
    /// level sets the icon's frame before it flies, and the panel refreshes afterwards.
    /// </summary>
    private IEnumerator animateToObjective(UnityEngine.Object prefab, FarmGameScene.CollectionData collection, Vector3 spawnPos, int level = 0)
    {
        GameObject newCollectItem = UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity) as GameObject;
        yield return null;

        setupIconObjForCollectIcon(newCollectItem, level);
        Vector3 pos = this.gameboardUI.GetObjectivePosition(gameboardUI.GetCollectionType(collection));
        pos.z = spawnPos.z;
        yield return StartCoroutine(animateGameObjectToDestinationAndDestroy(newCollectItem, pos));
        gameboardUI.UpdateObjectivePanelNextFrame();
    }

    /// <summary>
    /// Name-based variant for corn, wheat and grass. It waits the delay, spawns the icon at a
    /// non-positive y and flies it to the matching slot; names containing neither Corn nor Wheat go
    /// to the Grass slot.
    /// </summary>
    private IEnumerator animateToObjective(UnityEngine.Object prefab, string objectiveName, Vector3 startTile, int level = 0, float delay = 0f)
    {
        Vector3 originPos = startTile;
        originPos.y = ((startTile.y >= 0f) ? (-originPos.y) : originPos.y);
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        GameObject newCollectItem = UnityEngine.Object.Instantiate(prefab) as GameObject;
        newCollectItem.transform.position = new Vector3(originPos.x, originPos.y, zForCollectIcon);
        yield return null;

        setupIconObjForCollectIcon(newCollectItem, level);
        GameboardUIController.ObjectiveType objectiveType;
        if (objectiveName.Contains("Corn"))
        {
            objectiveType = GameboardUIController.ObjectiveType.Corn;
        }
        else if (objectiveName.Contains("Wheat"))
        {
            objectiveType = GameboardUIController.ObjectiveType.Wheat;
        }
        else if (objectiveName.Contains("Grass"))
        {
            objectiveType = GameboardUIController.ObjectiveType.Grass;
        }
        else
        {
            objectiveType = GameboardUIController.ObjectiveType.Grass;
        }

        yield return StartCoroutine(animateGameObjectToDestinationAndDestroy(newCollectItem, gameboardUI.GetObjectivePosition(objectiveType)));
        gameboardUI.UpdateObjectivePanelNextFrame();
    }

    /// <summary>
    /// Replaces the last character of the icon's frame label with the level, so a label "Icon1"
    /// with level 3 shows "Icon3". Level 0 leaves the label as it is.
    /// </summary>
    private void setupIconObjForCollectIcon(GameObject newCollectItem, int level)
    {
        if (level > 0)
        {
            MovieClipBehaviour clip;
            if ((clip = newCollectItem.GetComponent<MovieClipBehaviour>()) != null)
            {
                string baseLabel = clip.gotoAndStopLabel.Substring(0, clip.gotoAndStopLabel.Length - 1);
                clip.movieClip.gotoAndStop(baseLabel + level);
            }
        }
    }

    /// <summary>
    /// Moves the icon faster as it closes in, with speed = start / remaining × s + s. With start 10
    /// and s = 1, speed is 2 at 10 units away, 3 at 5 and 11 at 1. Scale falls from 1 to
    /// collectObjectiveScale in step with distance, so it is 0.75 halfway with 0.5. The loop stops
    /// when one frame's step would reach the goal, and the icon is destroyed there.
    /// </summary>
    private IEnumerator animateGameObjectToDestinationAndDestroy(GameObject newCollectItem, Vector3 destination)
    {
        float startDistance = Vector3.Distance(newCollectItem.transform.position, destination);
        float moveSpeed = 0f;
        while (Time.deltaTime * moveSpeed < Vector3.Distance(newCollectItem.transform.position, destination))
        {
            float distanceToTarget = Vector3.Distance(newCollectItem.transform.position, destination);
            moveSpeed = startDistance / distanceToTarget * collectObjectiveSpeed + collectObjectiveSpeed;
            newCollectItem.transform.position = Vector3.MoveTowards(newCollectItem.transform.position, destination, Time.deltaTime * moveSpeed);
            float scaleFactor = collectObjectiveScale + (1f - collectObjectiveScale) * (distanceToTarget / startDistance);
            newCollectItem.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            yield return null;
        }

        UnityEngine.Object.DestroyObject(newCollectItem);
    }

    /// <summary>
    /// Upgrades a cube with an optional projectile and delay and adds its score. It collects the
    /// tile beneath unless mud covers it and counts the upgrade for analytics while the level is
    /// not yet cleared. Bomb upgrades also break adjacent blast-upgrade blockers.
    /// </summary>
    private void upgradeCube(Tile tile, AnimalCube cube, int newLevel, bool fromBomb, Transform projectile = null, float delay = 0f)
    {
        cube.Upgrade(newLevel, projectile, delay);
        if (fromBomb)
        {
            breakBlockerByBlastUpgradeRadius(gameBoard[(int)tile.transform.position.x, (int)tile.transform.position.y], delay);
        }

        gameStats.TrackScore(cube.Score);
        MudBlocker mudBlocker = GameScene.GetCubeFromGameTile(gameBoard[(int)tile.transform.position.x, (int)tile.transform.position.y], 0) as MudBlocker;
        if (mudBlocker == null)
        {
            collectTile(tile, true, fromBomb, delay);
        }

        if (!LevelCleared())
        {
            trackUpgradedCube(cube.Type, newLevel);
        }
    }

    /// <summary>
    /// Handles the objective tile under a cube. Tiles at level 0 are done, and level 1 sends a
    /// grass icon. The tile is collected only when its flags accept the source (combine or bomb);
    /// then its stat is tracked before the clear and its score added.
    /// </summary>
    private void collectTile(Tile tile, bool fromCombine, bool fromBomb, float delay = 0f)
    {
        FarmObjectiveTile farmObjectiveTile = tile as FarmObjectiveTile;
        if (farmObjectiveTile == null || farmObjectiveTile.Level == 0)
        {
            return;
        }

        FarmEventCenter.SubmitEvent(FarmEvent.DestroyGrass, null);
        if (farmObjectiveTile.Level == 1)
        {
            StartCoroutine(animateToObjective(farmObjectiveTile.CollectPrefab, "Grass", farmObjectiveTile.transform.position, 0, delay));
        }

        bool collectByBlast = fromBomb && farmObjectiveTile.CollectOnBlast;
        bool collectByCombine = fromCombine && farmObjectiveTile.CollectOnCombine;
        if (!collectByBlast && !collectByCombine)
        {
            return;
        }

        farmObjectiveTile.Collect(0f);
        if (!LevelCleared())
        {
            gameStats.TrackStat(getStatIndex(farmObjectiveTile), 1);
        }

        gameStats.TrackScore(farmObjectiveTile.Score);
    }

    /// <summary>
    /// Applies each combination found. It works out the upgrade level, breaks walls between matched
    /// tiles, upgrades the swapped cube and merges the others into it, and queues a bomb for
    /// combinations of four or more.
    /// </summary>
    protected override void updateCubeCombinations()
    {
        bool swappedCubesEmpty = lastSwappedCubes[0] == null;
        GameTile<Transform> bombTile = null;
        foreach (Combination<Transform> combination in combinationManager.Combinations)
        {
            int upgradeLevel = calculateUpgradeLevel(combination);
            // With no swapped cubes this is a cascade, and getBombTile names one tile per
            // combination to act as the swapped cube. The check uses the value taken before the
            // loop, so every combination in the cascade gets its own tile.
            if (swappedCubesEmpty)
            {
                lastSwappedCubes[0] = getBombTile(combination);
            }

            foreach (LineMatch<Transform> match in combination.Matches)
            {
                foreach (Transform wallObject in wallGrid.WallsInBetween(match.Tiles))
                {
                    Wall wallFromObject = GameScene.GetWallFromObject(wallObject);
                    if (!wallFromObject.IsBreaking)
                    {
                        wallFromObject.Break();
                    }
                }

                foreach (GameTile<Transform> matchedTile in match.Tiles)
                {
                    Tile tileFromGameTile;
                    AnimalCube animalCube = GameScene.GetCubeFromGameTile(matchedTile, 1, out tileFromGameTile) as AnimalCube;
                    // A caged tile only breaks its cage; it upgrades only when it is the tile in
                    // lastSwappedCubes[0].
                    if (tryBreakCombinableCage(matchedTile))
                    {
                        if (lastSwappedCubes[0] == matchedTile)
                        {
                            upgradeCube(tileFromGameTile, animalCube, upgradeLevel, false, null, 0f);
                        }
                    }
                    else
                    {
                        if (animalCube.IsCombining || animalCube.IsUpgrading)
                        {
                            continue;
                        }

                        if (lastSwappedCubes[0] == matchedTile || lastSwappedCubes[1] == matchedTile)
                        {
                            upgradeCube(tileFromGameTile, animalCube, upgradeLevel, false, null, 0f);
                            if (combination.Count < 4)
                            {
                                continue;
                            }

                            bombTile = matchedTile;
                            // Bomb choice: an L or T shape gives a cross bomb, five or more a
                            // super bomb, four in a column a horizontal bomb, and four in a row a
                            // vertical bomb.
                            if (combination.IsLorT)
                            {
                                animalCube.afterCombineExplosionType = CrossBombPrefab;
                            }
                            else if (combination.Count > 4)
                            {
                                animalCube.afterCombineExplosionType = SuperBombPrefab;
                            }
                            else if (match.IsVertical())
                            {
                                animalCube.afterCombineExplosionType = HorizontalBombPrefab;
                            }
                            else if (match.IsHorizontal())
                            {
                                animalCube.afterCombineExplosionType = VerticalBombPrefab;
                            }

                            // The bomb is recorded, not spawned; spawnAllPendingBombs fires it
                            // once resolution would leave its state. A repeated cube keeps only
                            // its latest tile.
                            if (cubeExplosionLookup.ContainsKey(animalCube))
                            {
                                cubeExplosionLookup[animalCube] = bombTile;
                                continue;
                            }

                            cubeExplosionLookup.Add(animalCube, bombTile);
                        }
                        else
                        {
                            // Other cubes merge into whichever of the two swapped cubes has their
                            // own type.
                            AnimalCube swappedCube = GameScene.GetCubeFromGameTile(lastSwappedCubes[0], 1) as AnimalCube;
                            if (swappedCube.Type != animalCube.Type)
                            {
                                swappedCube = (GameScene.GetCubeFromGameTile(lastSwappedCubes[1], 1) as AnimalCube);
                            }

                            animalCube.CombineWithOtherAnimal(swappedCube, EscalationLevel);
                            CombineCube(tileFromGameTile, animalCube, false, false, 0.5f, false);
                        }
                    }
                }
            }
        }

        // Clearing the manager and the swap slots makes the next pass treat new matches as
        // cascades.
        combinationManager.Clear();
        lastSwappedCubes[0] = null;
        lastSwappedCubes[1] = null;
    }

    /// <summary>
    /// Spawns every queued bomb at its recorded tile, then empties the queue.
    /// </summary>
    private void spawnAllPendingBombs()
    {
        foreach (AnimalCube current in cubeExplosionLookup.Keys)
        {
            spawnBombAfterCombination(current);
        }

        cubeExplosionLookup.Clear();
    }

    private void spawnBombAfterCombination(AnimalCube cube)
    {
        createBomb(cube.afterCombineExplosionType, cubeExplosionLookup[cube], 0f);
    }

    /// <summary>
    /// Breaks every layer-1 farm blocker that is breakable by upgrade radius and has an upgrading
    /// animal next to it, using the given delay.
    /// </summary>
    private void breakBlockerByBlastUpgradeRadius(GameTile<Transform> upgradingTile, float delay = 0f)
    {
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            FarmBlocker farmBlocker = GameScene.GetCubeFromGameTile(current, 1) as FarmBlocker;
            if (!(farmBlocker == null) && farmBlocker.IsBreakableByBlastUpgradeRadius)
            {
                foreach (GameTile<Transform> neighbour in gameBoard.AdjacentTiles((int)current.X, (int)current.Y))
                {
                    AnimalCube animalCube = GameScene.GetCubeFromGameTile(neighbour, 1) as AnimalCube;
                    if (!(animalCube == null) && animalCube.IsUpgrading && !farmBlocker.IsBreaking)
                    {
                        breakBlocker(farmBlocker, delay);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks where a combination's bomb and upgrade land: the crossing tile for L or T shapes,
    /// otherwise the first tile with the highest level above 1, otherwise a random tile of the
    /// first match. Levels 1, 2, 2, 1 choose the first level-2 tile.
    /// </summary>
    private GameTile<Transform> getBombTile(Combination<Transform> combination)
    {
        if (combination.IsLorT)
        {
            return combination.findIntersectionTile();
        }

        int highestLevel = 1;
        GameTile<Transform> result = null;
        foreach (GameTile<Transform> current in combination.AllTiles())
        {
            AnimalCube animalCube = GameScene.GetCubeFromGameTile(current, 1) as AnimalCube;
            if (animalCube.Level <= highestLevel)
            {
                continue;
            }

            highestLevel = animalCube.Level;
            result = current;
        }

        if (result != null)
        {
            return result;
        }

        int index = UnityEngine.Random.Range(0, combination.Matches[0].Tiles.Count);
        return combination.Matches[0].Tiles[index];
    }

    /// <summary>
    /// Plays the step sound for chain counts below 10, named with a leading zero, so count 3 plays
    /// ChainStep03. Counts of 10 or more play nothing.
    /// </summary>
    private void playChainReactionSound()
    {
        string soundName = "ChainStep";
        if (chainCount < 10)
        {
            soundName += "0";
            FarmSoundManager.Instance.Play((soundName + chainCount.ToString()).GetHashCode());
        }
    }

    /// <summary>
    /// Spawns the frenzy effect at the board centre and damps the music.
    /// </summary>
    private void createChainFrenzyEffect(int prefabIndex, GameTile<Transform> gameTile)
    {
        Vector3 spawnPos = new Vector3((base.BoardWidth - 1) / 2f, (base.BoardHeight - 2) / 2f, -1f);
        farmFrenzyEffectObject = spawnFx(prefabIndex, spawnPos);
        FarmSoundManager.Instance.dampMusic();
        FarmSoundManager.Instance.Play("FarmFrenzy".GetHashCode());
    }

    /// <summary>
    /// Spawns a bomb's effect and applies its pattern; disableBombs applies only outside
    /// compensation. Line bombs blast a column or a row, cross bombs both, and super bombs also
    /// upgrade every cube of the bomb cube's type across the board. FastPlay skips the bounce
    /// animations.
    /// </summary>
    private void createBomb(int prefabIndex, GameTile<Transform> gameTile, float compDelay = 0f)
    {
        if (farmLevelData.disableBombs && moveCompFlow == null)
        {
            return;
        }

        // Board coordinates; spawnFx flips y into world space.
        Vector3 blastPosition = new Vector3((float)gameTile.X, (float)gameTile.Y, Z_FOR_EXPLOSION_FX);
        spawnFx(prefabIndex, blastPosition, compDelay);
        spawnBlastAll(blastPosition);
        if (prefabIndex == VerticalBombPrefab)
        {
            FarmSoundManager.Instance.Play("BlastVertical".GetHashCode());
            if (!LevelCleared())
            {
                FarmCubeAnalytics.getInstance().FarmGameBoardAction(FarmCubeAnalytics.GameBoardActionType.VerLineBlastCreated);
            }

            // Each column tile is blasted, and the cubes to its left and right bounce sideways.
            foreach (GameTile<Transform> columnTile in gameBoard.TilesInColumn((int)gameTile.X))
            {
                blastCubeWithBomb(columnTile, gameTile, prefabIndex, false);
                if (FastPlay)
                {
                    continue;
                }

                int x = (int)columnTile.X;
                int y = (int)columnTile.Y;
                applyLineBombBouncingForce(gameBoard.TilesToLeft(x, y), Vector3.left);
                applyLineBombBouncingForce(gameBoard.TilesToRight(x, y), Vector3.right);
            }
        }
        else if (prefabIndex == HorizontalBombPrefab)
        {
            FarmSoundManager.Instance.Play("BlastHorizontal".GetHashCode());
            if (!LevelCleared())
            {
                FarmCubeAnalytics.getInstance().FarmGameBoardAction(FarmCubeAnalytics.GameBoardActionType.HorLineBlastCreated);
            }

            foreach (GameTile<Transform> rowTile in gameBoard.TilesInRow((int)gameTile.Y))
            {
                blastCubeWithBomb(rowTile, gameTile, prefabIndex, false);
                if (FastPlay)
                {
                    continue;
                }

                int x = (int)rowTile.X;
                int y = (int)rowTile.Y;
                applyLineBombBouncingForce(gameBoard.TilesAbove(x, y), Vector3.up);
                applyLineBombBouncingForce(gameBoard.TilesBelow(x, y), Vector3.down);
            }
        }
        else if (prefabIndex == CrossBombPrefab)
        {
            FarmSoundManager.Instance.Play("BlastCross".GetHashCode());
            if (!LevelCleared())
            {
                FarmCubeAnalytics.getInstance().FarmGameBoardAction(FarmCubeAnalytics.GameBoardActionType.CrossBlastCreated);
            }

            if (!FastPlay)
            {
                foreach (GameTile<Transform> boardTile in gameBoard.AllTilesByRow())
                {
                    applySuperBombBouncingForce(boardTile, gameTile);
                }
            }

            foreach (GameTile<Transform> columnTile in gameBoard.TilesInColumn((int)gameTile.X))
            {
                blastCubeWithBomb(columnTile, gameTile, prefabIndex, false);
            }

            foreach (GameTile<Transform> rowTile in gameBoard.TilesInRow((int)gameTile.Y))
            {
                blastCubeWithBomb(rowTile, gameTile, prefabIndex, false);
            }
        }
        else if (prefabIndex == SuperBombPrefab)
        {
            FarmSoundManager.Instance.Play("BlastSuperFive".GetHashCode());
            if (!LevelCleared())
            {
                FarmCubeAnalytics.getInstance().FarmGameBoardAction(FarmCubeAnalytics.GameBoardActionType.SuperBlasCreated);
            }

            // Each normal tile holding the bomb cube's type is upgraded as if by a super bomb,
            // with a projectile from the bomb tile.
            foreach (GameTile<Transform> boardTile in gameBoard.AllTilesByRow())
            {
                if (!FastPlay)
                {
                    applySuperBombBouncingForce(boardTile, gameTile);
                }

                if (!GameScene.GetTileFromObject(boardTile.UserData).IsNormal)
                {
                    continue;
                }

                Tile sourceTile;
                Cube sourceCube = GameScene.GetCubeFromGameTile(gameTile, 1, out sourceTile);
                Tile targetTile;
                Cube cube = GameScene.GetCubeFromGameTile(boardTile, 1, out targetTile);
                // The bomb cube may have been blasted away before its bomb came; the bomb then
                // upgrades no type.
                if (cube != null && sourceCube != null && cube.Type == sourceCube.Type)
                {
                    Transform projectile = null;
                    if (sourceTile != targetTile)
                    {
                        projectile = shootProjectile(upgradeProjectilePrefab, sourceTile, targetTile, 3f);
                    }

                    upgradeCubeFromBomb(boardTile, gameTile, true, projectile);
                }
            }

            foreach (GameTile<Transform> columnTile in gameBoard.TilesInColumn((int)gameTile.X))
            {
                blastCubeWithBomb(columnTile, gameTile, prefabIndex, false);
            }

            foreach (GameTile<Transform> rowTile in gameBoard.TilesInRow((int)gameTile.Y))
            {
                blastCubeWithBomb(rowTile, gameTile, prefabIndex, false);
            }
        }
    }

    /// <summary>
    /// Applies one bomb hit to a tile: walls for line bombs, then a cage, which absorbs the hit;
    /// otherwise a blocker and the cube's upgrade or pop.
    /// </summary>
    private void blastCubeWithBomb(GameTile<Transform> cubeTile, GameTile<Transform> sourceTile, int bombPrefabIndex, bool superBombSpecialTreatment = false)
    {
        breakWallFromBomb(cubeTile, bombPrefabIndex);
        if (breakCageFromBomb(cubeTile, sourceTile))
        {
            return;
        }

        breakBlockerFromBomb(cubeTile, sourceTile);
        upgradeCubeFromBomb(cubeTile, sourceTile, superBombSpecialTreatment, null);
    }

    /// <summary>
    /// Spawns an obstacle's break effect if its instance name is mapped. A negative y is already in
    /// world space and kept, while a positive one is flipped, so y = 3 and y = -3 both end at -3.
    /// </summary>
    private void playBreakFx(Blocker blocker, float delay = 0)
    {
        if (breakObstacleFxLookup.ContainsKey(blocker.name))
        {
            Vector3 position = blocker.transform.position;
            position.z = -1f;
            if (position.y < 0f)
            {
                this.spawnFx(breakObstacleFxLookup[blocker.name], position, Quaternion.identity, false, delay);
            }
            else
            {
                this.spawnFx(breakObstacleFxLookup[blocker.name], position, delay);
            }
        }
    }

    /// <summary>
    /// Horizontal bombs break the side walls of each tile they cross, and vertical ones the top and
    /// bottom walls; other bombs break no walls here.
    /// </summary>
    private void breakWallFromBomb(GameTile<Transform> gameTile, int bombPrefabIndex)
    {
        int x = (int)gameTile.X;
        int y = (int)gameTile.Y;
        if (bombPrefabIndex == HorizontalBombPrefab)
        {
            breakWall(Wall.Dir.Left, x, y);
            breakWall(Wall.Dir.Right, x, y);
        }
        else if (bombPrefabIndex == VerticalBombPrefab)
        {
            breakWall(Wall.Dir.Top, x, y);
            breakWall(Wall.Dir.Bottom, x, y);
        }
    }

    public void BreakFarmBlocker(Blocker blocker, float delay = 0f)
    {
        breakBlocker(blocker, delay);
    }

    public bool TryBreakCombinableCage(GameTile<Transform> gameTile)
    {
        return tryBreakCombinableCage(gameTile);
    }

    /// <summary>
    /// Sends wheat or corn events and flies icons when that objective is set, then plays the break
    /// effect and runs the base break with the same delay.
    /// </summary>
    protected override void breakBlocker(Blocker blocker, float delay = 0f)
    {
        if (blocker is FarmBlocker)
        {
            FarmBlocker farmBlocker = blocker as FarmBlocker;
            if (farmBlocker.transform.name.StartsWith(wheatPrefabsNamePrefix))
            {
                FarmEventCenter.SubmitEvent(FarmEvent.DestroyWheat, null);
                if (farmLevelData.collectWheatObjective > 0)
                {
                    StartCoroutine(animateToObjective(farmBlocker.collectPrefab, "Wheat", blocker.transform.position, 0, delay));
                }
            }

            if (farmBlocker.transform.name.StartsWith(cornPrefabsNamePrefix))
            {
                FarmEventCenter.SubmitEvent(FarmEvent.DestroyCorn, null);
                FarmEventCenter.SubmitEvent(FarmEvent.DestroyCorn, null);
                if (farmLevelData.collectCornObjective > 0)
                {
                    StartCoroutine(animateToObjective(farmBlocker.collectPrefab, "Corn", blocker.transform.position, 0, delay));
                }
            }
        }

        playBreakFx(blocker, delay);
        base.breakBlocker(blocker, delay);
    }

    /// <summary>
    /// Returns true whenever a layer-0 blocker is present, even one the blast cannot break, so the
    /// caged cube is left alone. Breakable cages break after the distance delay.
    /// </summary>
    private bool breakCageFromBomb(GameTile<Transform> cageTile, GameTile<Transform> sourceTile)
    {
        Blocker blocker = GameScene.GetCubeFromGameTile(cageTile, 0) as Blocker;
        if (!blocker)
        {
            return false;
        }

        if (blocker.BreakableByBlast && !blocker.IsBreaking)
        {
            float bombDelay = getBombDelay(cageTile, sourceTile);
            breakBlocker(blocker, bombDelay);
        }

        return true;
    }

    /// <summary>
    /// Returns true for any live farm blocker on layer 0 and breaks it only if chain reactions can,
    /// so callers skip the caged cube either way.
    /// </summary>
    public bool BreakCageFromChainReaction(GameTile<Transform> cageTile)
    {
        FarmBlocker farmBlocker = GameScene.GetCubeFromGameTile(cageTile, 0) as FarmBlocker;
        if (!farmBlocker || farmBlocker.IsDestroyed)
        {
            return false;
        }

        if (farmBlocker.IsBreakableByChainReaction)
        {
            breakBlocker(farmBlocker, 0f);
        }

        return true;
    }

    /// <summary>
    /// Breaks a layer-1 farm blocker hit by a blast after the distance delay, except on the bomb's
    /// own tile or when it is already breaking.
    /// </summary>
    private void breakBlockerFromBomb(GameTile<Transform> cubeTile, GameTile<Transform> sourceTile)
    {
        FarmBlocker farmBlocker = GameScene.GetCubeFromGameTile(cubeTile, 1) as FarmBlocker;
        if (farmBlocker == null || farmBlocker.IsBreaking || cubeTile.IsSameTile(sourceTile))
        {
            return;
        }

        if (farmBlocker.BreakableByBlast)
        {
            float bombDelay = getBombDelay(cubeTile, sourceTile);
            breakBlocker(farmBlocker, bombDelay);
        }
    }

    /// <summary>
    /// Applies a bomb to an animal. Max-level, busy and destroyed cubes are skipped, as is the
    /// bomb's own tile. Outside super bombs, a level-1 cube pops with a puff and combines; other
    /// cubes go up one level.
    /// </summary>
    private void upgradeCubeFromBomb(GameTile<Transform> cubeTile, GameTile<Transform> sourceTile, bool superBomb, Transform projectile = null)
    {
        Tile tile;
        AnimalCube animalCube = GameScene.GetCubeFromGameTile(cubeTile, 1, out tile) as AnimalCube;
        if (animalCube == null || animalCube.Level >= MaxCubeLevel || cubeTile.IsSameTile(sourceTile) || animalCube.IsCombining || animalCube.IsUpgrading || animalCube.IsDestroyed)
        {
            return;
        }

        float bombDelay = getBombDelay(cubeTile, sourceTile);
        if (!superBomb && animalCube.Level == 1)
        {
            FarmSoundManager.Instance.Play("Puff".GetHashCode());
            spawnAnimalExplosionFx(animalCube, bombDelay);
            CombineCube(tile, animalCube, true, false, bombDelay, false);
        }
        else
        {
            upgradeCube(tile, animalCube, animalCube.Level + 1, true, projectile, bombDelay);
        }
    }

    /// <summary>
    /// The delay grows with distance: one tile away gives 0, five away gives 0.32 s.
    /// </summary>
    private float getBombDelay(GameTile<Transform> cubeTile, GameTile<Transform> bombTile)
    {
        return (float)(GameTile<Transform>.Distance(cubeTile, bombTile) - 1) * BOMB_DELAY_INCREMENT;
    }

    /// <summary>
    /// Returns a max-level animal that is free to explode, preferring lastExplodedType so that
    /// chains continue, otherwise the first one in row order. The out values describe the returned
    /// cube.
    /// </summary>
    private AnimalCube getExplodableAnimalCubeWithPreferredType(int lastExplodedType, out GameTile<Transform> pGameTile, out Tile pTile)
    {
        AnimalCube firstFound = null;
        pTile = null;
        pGameTile = null;
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            Tile tile;
            AnimalCube animalCube = GameScene.GetCubeFromGameTile(current, 1, out tile) as AnimalCube;
            if (!(animalCube == null) && animalCube.Level >= MaxCubeLevel && !animalCube.IsCombining && !animalCube.IsDestroyed)
            {
                if (firstFound == null)
                {
                    firstFound = animalCube;
                    pGameTile = current;
                    pTile = tile;
                }

                if (animalCube.Type == lastExplodedType)
                {
                    pGameTile = current;
                    pTile = tile;
                    return animalCube;
                }
            }
        }

        return firstFound;
    }

    /// <summary>
    /// Explodes one max-level cube per call and advances the chain. It returns true when a cube
    /// exploded, which keeps the caller resolving.
    /// </summary>
    private bool explodeAnimalCubesAtMaxLevel()
    {
        GameTile<Transform> pGameTile = null;
        Tile pTile = null;
        bool chainStarted = false;
        AnimalCube explodableAnimalCubeWithPreferredType = getExplodableAnimalCubeWithPreferredType(lastExplodedCubeType, out pGameTile, out pTile);
        if (explodableAnimalCubeWithPreferredType == null)
        {
            return false;
        }

        // A new type ends the running chain and restarts the count.
        if (explodableAnimalCubeWithPreferredType.Type != lastExplodedCubeType)
        {
            if (chainCount >= 0 && FarmFrenzyEnd != null)
            {
                FarmFrenzyEnd();
            }

            lastExplodedCubeType = explodableAnimalCubeWithPreferredType.Type;
            chainCount = 0;
        }

        tryBreakCombinableCage(pGameTile);
        spawnAnimalExplosionFx(explodableAnimalCubeWithPreferredType, 0f);
        FarmSoundManager.Instance.Play("CubeStage4explosion".GetHashCode());
        CombineCube(pTile, explodableAnimalCubeWithPreferredType, false, false, 0.5f, false);
        upgradeCubesFromAnimalExplosion(explodableAnimalCubeWithPreferredType.Type, pTile);
        if (!FastPlay)
        {
            applySlightBouceEffect(explodableAnimalCubeWithPreferredType);
        }

        chainCount++;
        adjustCubeSpeed();
        // The second explosion in a row of one type starts a chain.
        if (chainCount == 2)
        {
            chainType = explodableAnimalCubeWithPreferredType.Type;
            chainStarted = true;
            if (FarmFrenzyBegan != null && !farmLevelData.disableChains)
            {
                FarmFrenzyBegan(chainType);
            }
        }

        // Steps 2 to MaxChain − 1 play a step sound and raise FarmFrenzyChain; the step that
        // started the chain also sends chain analytics.
        if (chainCount >= 2 && chainCount < MaxChain)
        {
            playChainReactionSound();
            if (FarmFrenzyChain != null && !farmLevelData.disableChains)
            {
                FarmFrenzyChain(chainCount, (float)pGameTile.X, (float)pGameTile.Y);
            }

            if (chainStarted && !LevelCleared())
            {
                FarmCubeAnalytics.getInstance().FarmGameBoardAction(FarmCubeAnalytics.GameBoardActionType.ChainCreated);
                chainStarted = false;
            }
        }

        // At MaxChain (10 by default), the frenzy fires, upgraded cubes clear in endChain and the
        // chain count returns to 0.
        if (chainCount == MaxChain)
        {
            FarmEventCenter.SubmitEvent(FarmEvent.FarmFrenzy, null);
            playChainReactionSound();
            createChainFrenzyEffect(farmFrenzyEffectPrefab, pGameTile);
            if (FarmFrenzyChain != null && !farmLevelData.disableChains)
            {
                FarmFrenzyChain(chainCount, (float)pGameTile.X, (float)pGameTile.Y);
            }

            if (!LevelCleared())
            {
                FarmCubeAnalytics.getInstance().FarmGameBoardAction(FarmCubeAnalytics.GameBoardActionType.ChainCreatedAndEnded);
                FarmCubeAnalytics.getInstance().ChainCreatedAndEnded(chainType, chainCount);
            }

            endChain();
        }

        return true;
    }

    /// <summary>
    /// Frenzy clear. Each free animal above level 1 is combined as an egg hit with explosion fx.
    /// Caged cubes get a chain-reaction cage break instead, other blocked cubes are skipped, and
    /// pending upgrades are cancelled first.
    /// </summary>
    private void endChain()
    {
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            Tile tile;
            AnimalCube animalCube = GameScene.GetCubeFromGameTile(current, 1, out tile) as AnimalCube;
            if (!(animalCube == null) && animalCube.Level != 1)
            {
                if (BreakCageFromChainReaction(current))
                {
                    continue;
                }

                Blocker blocker = GameScene.GetCubeFromGameTile(current, 0, out tile) as Blocker;
                if (blocker != null)
                {
                    continue;
                }

                if (animalCube.IsUpgrading)
                {
                    animalCube.CancelUpgrade();
                }

                if (animalCube.IsCombining)
                {
                    continue;
                }

                spawnAnimalExplosionFx(animalCube, 0f);
                CombineCube(tile, animalCube, false, true, 0.5f, false);
            }
        }

        chainCount = 0;
        // eggcellentDelay is set to EGGCELLENT_TIME (1.5 s), and Update counts it down.
        eggcellentDelay = EGGCELLENT_TIME;
    }

    /// <summary>
    /// Spawns the explosion effect for the animal's type at explosion depth.
    /// </summary>
    private void spawnAnimalExplosionFx(AnimalCube cube, float delay = 0f)
    {
        Vector3 position = cube.transform.position;
        position.z = Z_FOR_EXPLOSION_FX;
        this.spawnFx(AnimalExplosionPrefabs[cube.Type], position, delay);
    }

    /// <summary>
    /// Divides the diagonal by the offset so that nearer cubes move further: offset (1, 1) gives
    /// 1.2 on each axis, and (2, 3) gives 0.6 and 0.4. Both offsets are nonzero whenever it is
    /// called.
    /// </summary>
    private Vector3 scaleBouncingForceVector(Vector3 direction, float diffX, float diffY)
    {
        direction = new Vector3(direction.x * 1.2f / diffX, direction.y * 1.2f / diffY, 0f);
        return direction;
    }

    /// <summary>
    /// Moves the cube out with OutBack and back with OutCirc, each taking half the duration, after
    /// currentDelay + 0.2 / distance: 0.2 s at distance 1 and about 0.07 s at 2.83.
    /// </summary>
    private void applyBouncingAnimation(AnimalCube aniCube, Vector3 direction, float factor, float duration, float currentDelay, float distance)
    {
        Sequence s = DOTween.Sequence();
        s.Append(aniCube.transform.DOBlendableMoveBy(direction * factor, duration / 2f).SetEase(Ease.OutBack));
        s.Append(aniCube.transform.DOBlendableMoveBy(direction * factor * -1f, duration / 2f).SetEase(Ease.OutCirc));
        s.PrependInterval(currentDelay + 0.2f * (1f / distance));
    }

    /// <summary>
    /// Bounces cubes along a line away from the blast, in the order given. Each step scales factor
    /// by factorDecayRate and duration by durationDecay and adds 0.095 s of delay with the
    /// defaults. Empty tiles still advance the steps.
    /// </summary>
    private void applyLineBombBouncingForce(IEnumerable tileList, Vector3 direction)
    {
        float delay = 0f;
        float factor = this.factorInitLine;
        float duration = this.durationInit;
        foreach (GameTile<Transform> gameTile in tileList)
        {
            AnimalCube animalCube = GameScene.GetCubeFromGameTile(gameTile, 1) as AnimalCube;
            if (animalCube != null)
            {
                Sequence s = DOTween.Sequence();
                s.Append(animalCube.transform.DOBlendableMoveBy(direction * factor, duration / 2f).SetEase(Ease.OutBack));
                s.Append(animalCube.transform.DOBlendableMoveBy(direction * factor * -1f, duration / 2f).SetEase(Ease.OutCirc));
                s.PrependInterval(delay);
            }

            factor *= this.factorDecayRate;
            delay += this.delayPerStep * this.delayDecay;
            duration *= this.durationDecay;
        }
    }

    /// <summary>
    /// Pushes a cube diagonally away from the blast origin. Cubes that share the origin's row or
    /// column keep a zero direction and do not bounce.
    /// </summary>
    private void applySuperBombBouncingForce(GameTile<Transform> cube, GameTile<Transform> origin)
    {
        float delay = 0f;
        float factor = this.factorInitSuper;
        float duration = this.durationInit;
        Vector3 direction = Vector3.zero;
        AnimalCube animalCube = GameScene.GetCubeFromGameTile(cube, 1) as AnimalCube;
        if (animalCube != null)
        {
            if (cube.X < origin.X && cube.Y < origin.Y)
            {
                direction = new Vector3(-1f, 1f, 0f);
            }
            else if (cube.X > origin.X && cube.Y < origin.Y)
            {
                direction = new Vector3(1f, 1f, 0f);
            }
            else if (cube.X < origin.X && cube.Y > origin.Y)
            {
                direction = new Vector3(-1f, -1f, 0f);
            }
            else if (cube.X > origin.X && cube.Y > origin.Y)
            {
                direction = new Vector3(1f, -1f, 0f);
            }

            if (direction != Vector3.zero)
            {
                int diffX = Math.Abs(Convert.ToInt32(cube.X) - Convert.ToInt32(origin.X));
                int diffY = Math.Abs(Convert.ToInt32(cube.Y) - Convert.ToInt32(origin.Y));
                float distance = (float)Math.Sqrt(diffX * diffX + diffY * diffY);
                direction = this.scaleBouncingForceVector(direction, (float)diffX, (float)diffY);
                this.applyBouncingAnimation(animalCube, direction, factor, duration, delay, distance);
            }
        }
    }

    /// <summary>
    /// Nudges the eight neighbours away from an exploding cube by 1/40 of their offset, clamped to
    /// the board. y uses y − neighbourY because world y is negated. Cubes already tweening are left
    /// alone, and nothing happens while the centre cube is tweening.
    /// </summary>
    private void applySlightBouceEffect(AnimalCube cube)
    {
        if (!DOTween.IsTweening(cube.transform))
        {
            Vector3 position = cube.transform.position;
            int x = (int)position.x;
            int y = (int)position.y;
            for (int neighbourX = Math.Max(x - 1, 0); neighbourX <= Math.Min(x + 1, base.BoardWidth - 1); neighbourX++)
            {
                for (int neighbourY = Math.Max(y - 1, 0); neighbourY <= Math.Min(y + 1, base.BoardHeight - 1); neighbourY++)
                {
                    if (neighbourX == x && neighbourY == y)
                    {
                        continue;
                    }

                    AnimalCube animalCube = GameScene.GetCubeFromGameTile(gameBoard[neighbourX, neighbourY], 1) as AnimalCube;
                    if (animalCube == null)
                    {
                        continue;
                    }

                    if (!DOTween.IsTweening(animalCube.transform))
                    {
                        animalCube.transform.DOPunchPosition(new Vector3((float)(neighbourX - x), (float)(y - neighbourY), 0f) / 40f, 0.2f, 10, 0.1f, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Selected cubes are cast to AnimalCube, so selectable cubes must be animals.
    /// </summary>
    protected override void OnCubeSelected(Cube cube)
    {
        AnimalCube animalCube = (AnimalCube)cube;
        animalCube.IsPicked = true;
    }

    protected override void OnCubeDeselected(Cube cube)
    {
        AnimalCube animalCube = (AnimalCube)cube;
        animalCube.IsPicked = false;
    }

    private void spawnBlastAll(Vector3 blastPosition)
    {
        spawnFx(BlastAllPrefab, blastPosition, 0f);
    }

    /// <summary>
    /// Spawns a blast at the exploding cube. Unless chains are disabled, every free animal of the
    /// same type below max level then gets a projectile and goes up one level. A cube under a farm
    /// blocker gets a chain-reaction break attempt instead of the upgrade.
    /// </summary>
    private void upgradeCubesFromAnimalExplosion(int typeToUpgrade, Tile sourceTile)
    {
        Vector3 position = sourceTile.transform.position;
        position.z = Z_FOR_EXPLOSION_FX;
        spawnBlastAll(position);
        if (farmLevelData.disableChains)
        {
            return;
        }

        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            Tile tile;
            AnimalCube animalCube = GameScene.GetCubeFromGameTile(current, 1, out tile) as AnimalCube;
            if (!(animalCube == null) && animalCube.Type == typeToUpgrade && animalCube.Level < MaxCubeLevel && !animalCube.IsCombining && !animalCube.IsDestroyed)
            {
                Transform projectile = shootProjectile(upgradeProjectilePrefab, sourceTile, tile, 3f);
                if (BreakCageFromChainReaction(current))
                {
                    continue;
                }

                upgradeCube(tile, animalCube, animalCube.Level + 1, false, projectile, 0f);
            }
        }
    }

    /// <summary>
    /// Uses the source tile's current position as the start.
    /// </summary>
    private Transform shootProjectile(int projectilePrefab, Tile sourceTile, Tile targetTile, float speed = 3f)
    {
        Vector3 startPos = sourceTile.transform.position;
        return shootProjectile(projectilePrefab, startPos, sourceTile, targetTile, 3f);
    }

    /// <summary>
    /// Spawns a projectile at Projectile.Z_POS, rotates it toward the target and queues it for
    /// updateProjectiles. The angle is Atan2(x, y) in degrees plus 180, so a target to the right
    /// gives 270 and one straight above gives 180.
    /// </summary>
    private Transform shootProjectile(int projectilePrefab, Vector3 startPos, Tile sourceTile, Tile targetTile, float speed = 3f)
    {
        startPos.z = Projectile.Z_POS;
        Transform instance = spawnFx(projectilePrefab, startPos, Quaternion.identity, false, 0f);
        Vector3 position = targetTile.transform.position;
        position.z = Projectile.Z_POS;
        Vector3 normalized = (position - startPos).normalized;
        float angle = Mathf.Atan2(normalized.x, normalized.y) * Mathf.Rad2Deg + 180f;
        if (angle > 360f)
        {
            angle = -(360f - angle);
        }

        instance.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        FarmGameScene.Projectile projectile = new FarmGameScene.Projectile
        {
            xform = instance,
            startPos = startPos,
            source = sourceTile,
            target = targetTile,
            speed = speed,
            onHit = new FarmGameScene.Projectile.OnHitDelegate(onProjectileHitCallback)
        };
        upgradeProjectiles.Add(projectile);
        return projectile.xform;
    }

    /// <summary>
    /// Projectiles with SWFEffect go back to the pool; others are destroyed.
    /// </summary>
    private void DespawnProjectile(Transform projectile)
    {
        SWFEffect effect = projectile.gameObject.GetComponent<SWFEffect>();
        if (null != effect)
        {
            objectPool.Despawn(effect.transform);
        }
        else
        {
            UnityEngine.Object.Destroy(projectile.gameObject);
        }
    }

    /// <summary>
    /// On arrival the projectile is removed and the cube on the target tile reacts; that object
    /// must be an AnimalCube.
    /// </summary>
    private void onProjectileHitCallback(Transform projectile, Tile fromTile, Tile toTile)
    {
        DespawnProjectile(projectile);
        Transform targetObject = toTile.GetObject(1);
        AnimalCube animalCube = GameScene.GetCubeFromObject(targetObject) as AnimalCube;
        animalCube.UpgradeProjectileHit();
    }

    /// <summary>
    /// Moves each projectile toward its target's current position. The step is start-to-target
    /// distance × frame time × speed, so a flight takes about 1 / speed seconds at any length, 0.33
    /// s at speed 3. A target tile emptied mid-flight drops the projectile. Finished projectiles
    /// are marked -1 and removed after the loop.
    /// </summary>
    private void updateProjectiles()
    {
        foreach (FarmGameScene.Projectile current in upgradeProjectiles)
        {
            Transform targetObject = current.target.GetObject(1);
            if (targetObject == null)
            {
                DespawnProjectile(current.xform);
                current.timeSinceSpawned = -1f;
            }
            else
            {
                current.timeSinceSpawned += M3Time.deltaTime;
                Vector3 startPos = current.startPos;
                startPos.z = Projectile.Z_POS;
                Vector3 position = current.target.transform.position;
                position.z = Projectile.Z_POS;
                float step = Vector3.Distance(startPos, position) * M3Time.deltaTime * current.speed;
                float remainingDistance = Vector3.Distance(current.xform.position, position);
                if (remainingDistance < step)
                {
                    current.xform.position = position;
                    if (current.onHit != null)
                    {
                        current.onHit(current.xform, current.source, current.target);
                    }

                    current.timeSinceSpawned = -1f;
                }
                else
                {
                    Vector3 normalized = (position - current.xform.position).normalized;
                    Vector3 newPosition = current.xform.position;
                    newPosition += normalized * step;
                    current.xform.position = newPosition;
                }
            }
        }

        upgradeProjectiles.RemoveAll((FarmGameScene.Projectile i) => i.timeSinceSpawned < 0f);
    }

    /// <summary>
    /// Projectiles in flight flip their y along with the board so they stay on course.
    /// </summary>
    public override void flipBoardCoordinates()
    {
        base.flipBoardCoordinates();
        foreach (FarmGameScene.Projectile current in upgradeProjectiles)
        {
            Vector3 position = current.xform.position;
            position.y = -position.y;
            current.xform.position = position;
        }
    }

    /// <summary>
    /// The upgrade level is the sum of the matched levels minus 1, capped at MaxCubeLevel: three
    /// level-1 cubes give 2, four give 3, and 2 + 1 + 1 gives 3.
    /// </summary>
    private int calculateUpgradeLevel(Combination<Transform> combination)
    {
        int levelSum = 0;
        int highestLevel = 0;
        foreach (LineMatch<Transform> match in combination.Matches)
        {
            foreach (GameTile<Transform> matchedTile in match.Tiles)
            {
                AnimalCube animalCube = GameScene.GetCubeFromGameTile(matchedTile, 1) as AnimalCube;
                if (animalCube)
                {
                    levelSum += animalCube.Level;
                    if (animalCube.Level > highestLevel)
                    {
                        highestLevel = animalCube.Level;
                    }
                }
            }
        }

        return Math.Min(MaxCubeLevel, levelSum - 1);
    }

    private int getWolfCount()
    {
        int wolfCount = 0;
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            if (GameScene.GetCubeFromGameTile(current, 1) is WolfCube)
            {
                wolfCount++;
            }
        }

        return wolfCount;
    }

    /// <summary>
    /// Corn progress counts 2 per level lost. Destroyed corn, read from stats per prefab, counts
    /// MaxBlockerLevel × 2 each, and damaged corn still on the board counts (MaxBlockerLevel −
    /// Level) × 2. With a maximum of 3, one destroyed and one at level 1 give 6 + 4 = 10.
    /// </summary>
    public int CountCollectedCorn()
    {
        int collected = 0;
        for (int i = 0; i < obstaclePrefabs.Length; i++)
        {
            Transform obstaclePrefab = obstaclePrefabs[i];
            if (obstaclePrefab.name.StartsWith(cornPrefabsNamePrefix))
            {
                Blocker blocker = GameScene.GetCubeFromObject(obstaclePrefab) as Blocker;
                int stat = gameStats.GetStat(getStatIndex(blocker));
                collected += stat * blocker.MaxBlockerLevel * 2;
            }
        }

        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            Blocker blocker = GameScene.GetCubeFromGameTile(current, 1) as Blocker;
            if (!(blocker) || !blocker.name.StartsWith(cornPrefabsNamePrefix) || blocker.Level == 0)
            {
                continue;
            }

            collected += (blocker.MaxBlockerLevel - blocker.Level) * 2;
        }

        return collected;
    }

    /// <summary>
    /// Wheat uses the same count at 1 per level: with a maximum of 3, one destroyed and one at
    /// level 1 give 3 + 2 = 5.
    /// </summary>
    public int CountCollectedWheat()
    {
        int collected = 0;
        for (int i = 0; i < obstaclePrefabs.Length; i++)
        {
            Transform obstaclePrefab = obstaclePrefabs[i];
            if (obstaclePrefab.name.StartsWith(wheatPrefabsNamePrefix))
            {
                Blocker blocker = GameScene.GetCubeFromObject(obstaclePrefab) as Blocker;
                int stat = gameStats.GetStat(getStatIndex(blocker));
                collected += stat * blocker.MaxBlockerLevel;
            }
        }

        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            Blocker blocker = GameScene.GetCubeFromGameTile(current, 1) as Blocker;
            if (!(blocker) || !blocker.name.StartsWith(wheatPrefabsNamePrefix) || blocker.Level == 0)
            {
                continue;
            }

            collected += blocker.MaxBlockerLevel - blocker.Level;
        }

        return collected;
    }

    /// <summary>
    /// The level is cleared only when the base objectives and every farm objective are met; empty
    /// farm lists count as met.
    /// </summary>
    public override bool LevelCleared()
    {
        return base.LevelCleared() && CollectCornObjectiveCleared() && CollectWheatObjectiveCleared() && collectAnimalObjectiveCleared() && collectEggcellentObjectiveCleared();
    }

    public bool CollectCornObjectiveCleared()
    {
        return CountCollectedCorn() >= farmLevelData.collectCornObjective;
    }

    public bool CollectWheatObjectiveCleared()
    {
        return CountCollectedWheat() >= farmLevelData.collectWheatObjective;
    }

    /// <summary>
    /// True while the frenzy effect reference is set.
    /// </summary>
    public bool IsInFarmFrenzy()
    {
        return farmFrenzyEffectObject != null;
    }

    private bool collectAnimalObjectiveCleared()
    {
        foreach (FarmGameScene.AnimalCollectionData current in farmLevelData.collectAnimalObjectives)
        {
            if (!current.Completed)
            {
                return false;
            }
        }

        return true;
    }

    private bool collectEggcellentObjectiveCleared()
    {
        foreach (FarmGameScene.EggcellentCollectionData current in farmLevelData.collectEggcellentObjectives)
        {
            if (!current.Completed)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checkerboard colours: row parity picks the list and the column indexes into it, so each list
    /// needs BoardWidth entries. (2, 3) uses OddRowColorList[2].
    /// </summary>
    public Color GetColorPattern(float posX, float posY)
    {
        int column = (int)posX;
        int row = (int)posY;
        return IsEven(row) ? EvenRowColorList[column] : OddRowColorList[column];
    }

    private bool IsEven(int number)
    {
        // A bit test that also works for negative numbers: -3 is odd.
        return (number & 1) == 0;
    }

    /// <summary>
    /// In standalone, start values and the GUI are also set up here.
    /// </summary>
    protected override void setupCamera()
    {
        MainCamera.backgroundColor = BackgroundColor;
        if (StandAlone)
        {
            setupStartUpValues();
            gameboardUI.SetupGUI();
        }
    }

    /// <summary>
    /// Negative values lower the moves; totalMovesAdded follows, so getMovesConstraint keeps the
    /// level's own limit.
    /// </summary>
    public void AddMoves(int number)
    {
        levelData.movesAvailable += number;
        totalMovesAdded += number;
    }

    /// <summary>
    /// Lowers the moves without touching totalMovesAdded.
    /// </summary>
    public void ResetMoves(int number)
    {
        levelData.movesAvailable -= number;
    }

    protected override void playHintForTile(GameTile<Transform> gameTile)
    {
        FarmSoundManager.Instance.Play("HintAnimation".GetHashCode());
        AnimalCube animalCube = GameScene.GetCubeFromGameTile(gameTile, 1) as AnimalCube;
        animalCube.Hint();
    }

    protected override void CubeSpawnComplete(Cube pcube, bool isHorizontal)
    {
        pcube.PlayAnimation(Cube.STATE.DROP);
    }

    /// <summary>
    /// A swap dismisses the visible tutorial before the base swap runs.
    /// </summary>
    protected override void swapCubes(GameTile<Transform> gameTileA, GameTile<Transform> gameTileB)
    {
        FarmSoundManager.Instance.Play("CubeSwitch".GetHashCode());
        if (!StandAlone && farmTutorialController.CanShowTutorial())
        {
            farmTutorialController.DismissTutorial(null);
        }

        base.swapCubes(gameTileA, gameTileB);
    }

    protected override void CubeFallComplete(Cube pcube, bool isHorizontal)
    {
        pcube.PlayAnimation(Cube.STATE.DROP);
    }

    protected override void CubeSwapComplete(Cube pcube, bool isHorizontal)
    {
        pcube.PlayAnimation((!isHorizontal) ? Cube.STATE.SNAPBACK_V : Cube.STATE.SNAPBACK_H);
    }

    protected override void moveCubeForShuffle(Cube cube, int targetX, int targetY)
    {
        AnimalCube animalCube = cube as AnimalCube;
        animalCube.Shuffle(targetX, targetY);
    }

    protected override void shuffleBoard()
    {
        base.shuffleBoard();
    }

    /// <summary>
    /// Starts a shuffle only when no moves remain and no shuffle effect is alive.
    /// </summary>
    protected override bool shouldShuffleBoard()
    {
        if (noMoreMoves && shuffleEffect == null)
        {
            FarmSoundManager.Instance.Play("Shuffle".GetHashCode());
            FarmCubeAnalytics.getInstance().FarmGameBoardAction(FarmCubeAnalytics.GameBoardActionType.ShuffleGameBoard);
            shuffleEffect = spawnFx(shufflePrefab, new Vector3((base.BoardWidth - 1) / 2f, (base.BoardHeight - 2) / 2f, -1f));
            return true;
        }

        return false;
    }

    protected void OnNewMoveFound(IGameBoard.Move Move)
    {
        possibleMoves.Add(Move);
    }

    /// <summary>
    /// Makes sure To is not the first tile listed: when Tiles[0] is To, From and To are swapped.
    /// </summary>
    protected void NormalizePossibleMoves()
    {
        foreach (IGameBoard.Move current in possibleMoves)
        {
            IGameTile gameTile = current.Tiles[0];
            if (gameTile == current.To)
            {
                gameTile = current.From;
                current.From = current.To;
                current.To = gameTile;
            }
        }
    }

    /// <summary>
    /// The hint picks rows from the middle out (3, 4, 2, 5, 1, 6, 0, 7), takes the first row where
    /// some move ends, and chooses a random move in it. With one move or none, the existing hint is
    /// kept.
    /// </summary>
    protected void CalculateHint()
    {
        int[] preferredRows = new int[]
        {
            3,
            4,
            2,
            5,
            1,
            6,
            0,
            7
        };
        possibleMoves.Clear();
        FindAllPossibleMoves(new IGameBoard.OnNewMoveFoundDelegate(OnNewMoveFound));
        if (possibleMoves.Count <= 1)
        {
            return;
        }

        NormalizePossibleMoves();
        List<HintRowMoves<List<IGameBoard.Move>>> movesByRow = preferredRows
            .Select((int row, int index) => new HintRowMoves<List<IGameBoard.Move>>((from candidate in possibleMoves
                where row == (long)candidate.To.Y
                select candidate).ToList<IGameBoard.Move>()))
            .ToList<HintRowMoves<List<IGameBoard.Move>>>();
        if (movesByRow.Count > 0)
        {
            HintRowMoves<List<IGameBoard.Move>> rowMoves = movesByRow.First((HintRowMoves<List<IGameBoard.Move>> row) => row.Moves.Count != 0);
            IGameBoard.Move move = rowMoves.Moves[UnityEngine.Random.Range(0, rowMoves.Moves.Count)];
            hintTiles.Clear();
            move.Tiles.ForEach(delegate (IGameTile t)
            {
                hintTiles.Add(t as GameTile<Transform>);
            });
            hintSwap.Clear();
            hintSwap.Add(move.From as GameTile<Transform>);
            hintSwap.Add(move.To as GameTile<Transform>);
        }
    }

    /// <summary>
    /// Improved hints are recomputed only when moves exist.
    /// </summary>
    protected override bool hasValidMoves()
    {
        bool hasMoves = base.hasValidMoves();
        if (hasMoves && ImprovedHints)
        {
            CalculateHint();
        }

        return hasMoves;
    }

    /// <summary>
    /// True while any live animal is still shuffling.
    /// </summary>
    protected override bool isCubesShuffling()
    {
        foreach (GameTile<Transform> current in gameBoard.AllTilesByRow())
        {
            Cube cubeFromGameTile = GameScene.GetCubeFromGameTile(current, 1);
            if (cubeFromGameTile is AnimalCube)
            {
                AnimalCube animalCube = cubeFromGameTile as AnimalCube;
                if (animalCube != null && animalCube.IsShuffling && !animalCube.IsDestroyed)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// numberOfFailureObjectives comes from checkFailObjectives, which lists each unfinished animal
    /// by name, matching the per-entry count used here.
    /// </summary>
    private float calculateTotalPercentageOfCompletion(int numberOfFailureObjectives)
    {
        List<string> levelObjectives = GetLevelObjectives();
        int objectiveCount = GetLevelObjectives().Count;
        int animalObjectiveCount = 0;
        for (int i = 0; i < objectiveCount; i++)
        {
            if (levelObjectives[i] == "AnimalObjective")
            {
                animalObjectiveCount = farmLevelData.collectAnimalObjectives.Count;
            }
        }

        if (animalObjectiveCount != 0)
        {
            objectiveCount--;
        }

        // Example with Corn, Wheat and Animal objectives, three animal entries and one failure:
        // objectiveCount = 3 − 1 = 2, animalObjectiveCount = 3. The result is (2 + 3 − 1) × 100 / 5
        // = 80. Animal entries count individually instead of as one objective.
        return (float)((objectiveCount + animalObjectiveCount - numberOfFailureObjectives) * 100) / (float)(objectiveCount + animalObjectiveCount);
    }

    /// <summary>
    /// Builds the failed objective keys and the lose-popup names. A failed animal objective adds
    /// the name of each unfinished animal; every other failure adds its key.
    /// </summary>
    private List<string> checkFailObjectives()
    {
        bool animalCleared = collectAnimalObjectiveCleared();
        bool collectCleared = collectObjectiveTilesCleared();
        bool eggcellentCleared = collectEggcellentObjectiveCleared();
        bool cornCleared = CollectCornObjectiveCleared();
        bool wheatCleared = CollectWheatObjectiveCleared();
        bool breakCleared = breakObstaclesObjectivesCleared();
        bool scoreCleared = scoreObjectiveCleared();
        failObjectives.Clear();
        failureObjectiveNames.Clear();
        Dictionary<string, bool> objectiveCleared = new Dictionary<string, bool>
        {
            {
                "AnimalObjective",
                animalCleared
            },
            {
                "CollectObjective",
                collectCleared
            },
            {
                "EggcellentObjective",
                eggcellentCleared
            },
            {
                "CornObjective",
                cornCleared
            },
            {
                "WheatObjective",
                wheatCleared
            },
            {
                "BreakObjective",
                breakCleared
            },
            {
                "ScoreObjective",
                scoreCleared
            }
        };
        foreach (KeyValuePair<string, bool> item in objectiveCleared)
        {
            if (!item.Value)
            {
                failObjectives.Add(item.Key);
            }
        }

        if (failObjectives != null)
        {
            for (int i = 0; i < failObjectives.Count; i++)
            {
                switch (failObjectives[i])
                {
                    case "AnimalObjective":
                        foreach (FarmGameScene.AnimalCollectionData current in farmLevelData.collectAnimalObjectives)
                        {
                            if (!current.Completed)
                            {
                                failureObjectiveNames.Add(current.Name);
                            }
                        }
                        break;
                    case "CollectObjective":
                        failureObjectiveNames.Add("CollectObjective");
                        break;
                    case "EggcellentObjective":
                        failureObjectiveNames.Add("EggcellentObjective");
                        break;
                    case "CornObjective":
                        failureObjectiveNames.Add("CornObjective");
                        break;
                    case "WheatObjective":
                        failureObjectiveNames.Add("WheatObjective");
                        break;
                    case "BreakObjective":
                        failureObjectiveNames.Add("BreakObjective");
                        break;
                    case "ScoreObjective":
                        failureObjectiveNames.Add("ScoreObjective");
                        break;
                }
            }
        }

        return failureObjectiveNames;
    }

    /// <summary>
    /// Rebuilds levelObjectives from positive targets and non-empty lists. The percentage methods
    /// read that list, so this must run first: in OnBuyPlusFiveMovesReturned,
    /// calculateTotalPercentageOfCompletion calls it before the later arguments are evaluated.
    /// </summary>
    public List<string> GetLevelObjectives()
    {
        bool hasAnimalObjective = false;
        bool hasCollectObjective = false;
        bool hasEggcellentObjective = false;
        bool hasCornObjective = false;
        bool hasWheatObjective = false;
        bool hasScoreObjective = false;
        bool hasBreakObjective = false;
        levelObjectives.Clear();
        hasAnimalObjective = ((farmLevelData.collectAnimalObjectives.Count == 0) ? false : true);
        hasCollectObjective = ((levelData.collectObjectiveTile <= 0) ? false : true);
        hasEggcellentObjective = ((farmLevelData.collectEggcellentObjectives.Count == 0) ? false : true);
        hasCornObjective = ((farmLevelData.collectCornObjective <= 0) ? false : true);
        hasWheatObjective = ((farmLevelData.collectWheatObjective <= 0) ? false : true);
        hasScoreObjective = ((levelData.scoreObjective <= 0) ? false : true);
        Dictionary<string, bool> levelHasObjective = new Dictionary<string, bool>
        {
            {
                "AnimalObjective",
                hasAnimalObjective
            },
            {
                "CollectObjective",
                hasCollectObjective
            },
            {
                "EggcellentObjective",
                hasEggcellentObjective
            },
            {
                "CornObjective",
                hasCornObjective
            },
            {
                "WheatObjective",
                hasWheatObjective
            },
            {
                "BreakObjective",
                hasBreakObjective
            },
            {
                "ScoreObjective",
                hasScoreObjective
            }
        };
        foreach (KeyValuePair<string, bool> current in levelHasObjective)
        {
            if (current.Value)
            {
                levelObjectives.Add(current.Key);
            }
        }

        return levelObjectives;
    }

    /// <summary>
    /// Returns the fraction collected per animal objective, keyed by name plus level and keeping
    /// only those below 1, so 3 of 4 gives 0.75. Two entries with the same name and level would
    /// clash in Add.
    /// </summary>
    public Dictionary<string, float> CalculateAnimalPercentageOfCompletion()
    {
        Dictionary<string, float> animalCompletion = new Dictionary<string, float>();
        Dictionary<string, float> unfinishedAnimals = new Dictionary<string, float>();
        foreach (FarmGameScene.AnimalCollectionData current in farmLevelData.collectAnimalObjectives)
        {
            animalCompletion.Add(current.Name + current.Level.ToString(), (float)current.Collected / (float)current.Required);
        }

        foreach (KeyValuePair<string, float> entry in animalCompletion)
        {
            if (entry.Value < 1f)
            {
                unfinishedAnimals.Add(entry.Key, entry.Value);
            }
        }

        return unfinishedAnimals;
    }

    /// <summary>
    /// Returns the share of egg objectives met, under EggcellentObjective when levelObjectives
    /// lists it: 1 of 2 gives 0.5.
    /// </summary>
    public Dictionary<string, float> CalculateEggcellentPercentageOfCompletion()
    {
        int completedCount = 0;
        Dictionary<string, float> completion = new Dictionary<string, float>();
        foreach (FarmGameScene.EggcellentCollectionData current in farmLevelData.collectEggcellentObjectives)
        {
            if (current.Completed)
            {
                completedCount++;
            }
        }

        float completedShare = (float)completedCount / (float)farmLevelData.collectEggcellentObjectives.Count;
        for (int i = 0; i < levelObjectives.Count; i++)
        {
            if (levelObjectives[i] == "EggcellentObjective")
            {
                completion.Add(levelObjectives[i], completedShare);
            }
        }

        return completion;
    }

    /// <summary>
    /// Returns progress fractions for the score, tile, corn and wheat objectives listed in
    /// levelObjectives; the animal, egg and break keys add nothing here.
    /// </summary>
    public Dictionary<string, float> CalculateOtherObjectivePercentageOfCompletion()
    {
        Dictionary<string, float> completion = new Dictionary<string, float>();
        float collectShare = 0f;
        float cornShare = 0f;
        float wheatShare = 0f;
        float scoreShare = 0f;
        for (int i = 0; i < levelObjectives.Count; i++)
        {
            string objective = levelObjectives[i];
            switch (objective)
            {
                case "ScoreObjective":
                    scoreShare = (float)gameStats.Score / (float)levelData.scoreObjective;
                    completion.Add("ScoreObjective", scoreShare);
                    break;
                case "BreakObjective":
                    break;
                case "CollectObjective":
                    collectShare = (float)(totalObjectiveTiles() - remainingObjectiveTiles()) / (float)totalObjectiveTiles();
                    completion.Add("CollectObjective", collectShare);
                    break;
                case "CornObjective":
                    cornShare = (float)CountCollectedCorn() / (float)farmLevelData.collectCornObjective;
                    completion.Add("CornObjective", cornShare);
                    break;
                case "WheatObjective":
                    wheatShare = (float)CountCollectedWheat() / (float)farmLevelData.collectWheatObjective;
                    completion.Add("WheatObjective", wheatShare);
                    break;
                case "AnimalObjective":
                    break;
                case "EggcellentObjective":
                    break;
            }
        }

        return completion;
    }

    public override void DisableGUI()
    {
        SceneGUI.gameObject.SetActive(false);
    }

    public override void EnableGUI()
    {
        SceneGUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// A popup freezes M3Time, pauses an active first tutorial segment, and blocks input and the
    /// booster UI; closing it undoes each of these.
    /// </summary>
    private void HandlePopupPresented(bool presented)
    {
        if (presented)
        {
            M3Time.TimeScale = 0f;
            if (farmTutorialController.HaveTutorialSegments() && farmTutorialController.TutorialSegments[0].IsActive)
            {
                farmTutorialController.Pause();
            }
        }
        else
        {
            M3Time.TimeScale = 1f;
            if (farmTutorialController.HaveTutorialSegments() && farmTutorialController.TutorialSegments[0].IsActive)
            {
                farmTutorialController.UnPause();
            }
        }

        paused = presented;
        gamePUB.EnableInputOnPUBUI(!presented);
    }

    /// <summary>
    /// Buying adds five moves; declining shows the lose popup and sends the failure and booster
    /// analytics.
    /// </summary>
    private void OnBuyPlusFiveMovesReturned(SwfPopup popup, Dictionary<string, string> returnData)
    {
        if (returnData.ContainsKey("DID_BUY_MOVES") && returnData["DID_BUY_MOVES"] == "true")
        {
            AddMoves(5);
            FarmCubeAnalytics.getInstance().GetPlusFiveMoves();
        }
        else if (returnData.ContainsKey("DID_LOSE") && returnData["DID_LOSE"] == "true")
        {
            PopupManager.SpawnPopup(PopupType.LosePopUp, this.generateLoseParams(), new Action<SwfPopup, Dictionary<string, string>>(this.OnWinOrLoseDismissed));
            FarmCubeAnalytics.getInstance().LevelFailed(gameStats.Score, calculateTotalPercentageOfCompletion(checkFailObjectives().Count), CalculateAnimalPercentageOfCompletion(), CalculateEggcellentPercentageOfCompletion(), CalculateOtherObjectivePercentageOfCompletion());
            string pubId = gamePUB != null && gamePUB.ActivePUB != null ? gamePUB.ActivePUB.GetFrameLabel(0) : null;
            int level = (pubId != null) ? gamePUB.ActivePUB.Level : 0;
            FarmCubeAnalytics.getInstance().PUBActionUsage(levelNumber, pubId, level, pubActivationCounter, "Lose");
        }
    }

    /// <summary>
    /// A restart from the win or lose popup removes purchased moves, clears progress and opens the
    /// briefing.
    /// </summary>
    private void OnWinOrLoseDismissed(SwfPopup popup, Dictionary<string, string> returnData)
    {
        if (returnData.ContainsKey("DID_RESTART") && returnData["DID_RESTART"] == "true")
        {
            resetGUI();
            PopupManager.SpawnPopup(PopupType.BriefPopup, levelNumber, null);
        }
    }

    /// <summary>
    /// Shows the out-of-hearts popup when the briefing reports no hearts left.
    /// </summary>
    private void OnBriefingPopupDimissed(SwfPopup popup, Dictionary<string, string> returnData)
    {
        if (returnData.ContainsKey("DID_OUT_OF_HEARTS") && returnData["DID_OUT_OF_HEARTS"] == "true")
        {
            PopupManager.SpawnPopup(PopupType.OutOfHeartsPopup, levelNumber, null);
        }
    }

    /// <summary>
    /// Levels up to LEVELS_WITHOUT_REPLAYBTN use WinPopUpFirst, and the popup receives
    /// "level;score". Analytics and the upgrade counts follow.
    /// </summary>
    private void displayWinPopup()
    {
        string pubId = gamePUB != null && gamePUB.ActivePUB != null ? gamePUB.ActivePUB.GetFrameLabel(0) : null;
        int level = (pubId != null) ? gamePUB.ActivePUB.Level : 0;
        PopupManager.SpawnPopup((int.Parse(levelNumber) <= LEVELS_WITHOUT_REPLAYBTN) ? PopupType.WinPopUpFirst : PopupType.WinPopUp, levelNumber + ";" + CalculateScore(), new Action<SwfPopup, Dictionary<string, string>>(OnWinOrLoseDismissed));
        FarmCubeAnalytics.getInstance().LevelSuccess(gameStats.Score, getMoveused(), levelData.movesAvailable.ToString(), pubId, UserProgressHandler.GetInstance().Controller.GetLevelPlayCount(LevelDataManager.GetSelectedLevelData().id));
        FarmCubeAnalytics.getInstance().PUBActionUsage(levelNumber, pubId, level, pubActivationCounter, "Win");
        sendAllUpgradedCubeAnalyticInfo();
    }

    private void storeMoveUsed()
    {
        moveUsedBeforeMoveCompensation = gameStats.MoveUsed;
    }

    /// <summary>
    /// Returns the moves used before compensation once they are stored, otherwise the current
    /// usage.
    /// </summary>
    public int getMoveused()
    {
        if (moveUsedBeforeMoveCompensation == 0)
        {
            return gameStats.MoveUsed;
        }

        return moveUsedBeforeMoveCompensation;
    }

    public override int MovesUsed()
    {
        return getMoveused();
    }

    public int GetMovesLeft()
    {
        return levelData.movesAvailable - gameStats.MoveUsed;
    }

    /// <summary>
    /// movesAvailable without the moves added during play.
    /// </summary>
    public int getMovesConstraint()
    {
        return levelData.movesAvailable - totalMovesAdded;
    }

    /// <summary>
    /// Packs type and level into one key, so type 2 at level 3 gives 2003; keys stay unique while
    /// levels are below 1000.
    /// </summary>
    private int getKeyOfUpgradedCube(int cubeType, int upgradedLevel)
    {
        return cubeType * 1000 + upgradedLevel;
    }

    private int getValueOfUpgradedCubeFromKey(int key)
    {
        if (upgradedCubeInfo.ContainsKey(key))
        {
            return upgradedCubeInfo[key];
        }

        return 0;
    }

    /// <summary>
    /// Adds one to the count for this type and level.
    /// </summary>
    private void trackUpgradedCube(int cubeType, int upgradedLevel)
    {
        if (upgradedCubeInfo == null)
        {
            return;
        }

        int keyOfUpgradedCube = getKeyOfUpgradedCube(cubeType, upgradedLevel);
        if (upgradedCubeInfo.ContainsKey(keyOfUpgradedCube))
        {
            upgradedCubeInfo[keyOfUpgradedCube] = upgradedCubeInfo[keyOfUpgradedCube] + 1;
        }
        else
        {
            upgradedCubeInfo.Add(keyOfUpgradedCube, 1);
        }
    }

    /// <summary>
    /// Sends a count only when one was recorded.
    /// </summary>
    private void sendSingleUpgradedCubeAnalyticInfo(int cubeType, int upgradedLevel)
    {
        int keyOfUpgradedCube = getKeyOfUpgradedCube(cubeType, upgradedLevel);
        int valueOfUpgradedCubeFromKey = getValueOfUpgradedCubeFromKey(keyOfUpgradedCube);
        if (upgradedCubeInfo.ContainsKey(keyOfUpgradedCube) && valueOfUpgradedCubeFromKey != 0)
        {
            FarmCubeAnalytics.getInstance().CubeChangedStage(upgradedLevel, cubeType, valueOfUpgradedCubeFromKey);
        }
    }

    /// <summary>
    /// Sends counts for types 1 to cubePrefabs.Length and levels 2 to MaxCubeLevel.
    /// </summary>
    private void sendAllUpgradedCubeAnalyticInfo()
    {
        for (int i = 0; i < cubePrefabs.Length; i++)
        {
            for (int j = 1; j < MaxCubeLevel; j++)
            {
                sendSingleUpgradedCubeAnalyticInfo(i + 1, j + 1);
            }
        }
    }

    private void forceShuffleBoard()
    {
        noMoreMoves = true;
    }

    /// <summary>
    /// Debug win: raises the score to the star target, then runs the normal win.
    /// </summary>
    private void forceWinGame(int stars)
    {
        calculateScoreForNumberOfStars(stars);
        processLevelComplete();
    }

    private void forceLoseGame()
    {
        forceLose = true;
    }

    /// <summary>
    /// Adds the gap to the target, so a target of 5000 with a score of 3200 adds 1800. stars must
    /// be 1 or more.
    /// </summary>
    private void calculateScoreForNumberOfStars(int stars)
    {
        FCLevelData fCLevelData = LevelDataManager.GetSelectedLevelData() as FCLevelData;
        gameStats.TrackScore(fCLevelData.scoreTarget[stars - 1] - gameStats.Score);
    }

    /// <summary>
    /// Removes the popup handler added in Init.
    /// </summary>
    public override void AboutToDestroy()
    {
        PopupManager.GetInstance().PopupPresented -= new Action<bool>(HandlePopupPresented);
    }

    /// <summary>
    /// Win wave progress; animateWinWaveCubes sets Completed when it finishes.
    /// </summary>
    private enum WinWaveAnimationState
    {
        Off,
        Animating,
        Completed
    }

    /// <summary>
    /// Objective progress shared by animal and egg objectives. Completed is true once Collected
    /// reaches Required, and at once if Required is 0.
    /// </summary>
    [Serializable]
    public class CollectionData
    {
        public string Name;

        public int Required;

        public int Collected { get; set; }

        public int Type { get; set; }

        public bool Completed
        {
            get
            {
                return this.Collected >= this.Required;
            }
        }
    }

    [Serializable]
    public class AnimalCollectionData : FarmGameScene.CollectionData
    {
        /// <summary>
        /// Minimum cube level that counts toward this objective.
        /// </summary>
        public int Level;
    }

    [Serializable]
    public class EggcellentCollectionData : FarmGameScene.CollectionData
    {
        /// <summary>
        /// AnyType accepts any chain type and leaves Type unresolved.
        /// </summary>
        public bool AnyType;

        public int EggcellentCount;
    }

    [Serializable]
    public class FarmLevelData
    {
        /// <summary>
        /// One string per board row of preset cube levels, split by parseBoardData.
        /// </summary>
        public string[] boardCubesLevelData;

        public int collectCornObjective;

        public int collectWheatObjective;

        public List<FarmGameScene.AnimalCollectionData> collectAnimalObjectives;

        public List<FarmGameScene.EggcellentCollectionData> collectEggcellentObjectives;

        /// <summary>
        /// disableBombs blocks bombs except during compensation; disableChains stops same-type
        /// upgrades and chain events.
        /// </summary>
        public bool disableBombs;

        public bool disableChains;
    }

    [Serializable]
    public class BreakObstacleFx
    {
        public string name;

        public int prefabIndex;
    }

    /// <summary>
    /// A projectile in flight; timeSinceSpawned set to -1 marks it for removal.
    /// </summary>
    private class Projectile
    {
        public const float Z_POS = -2f;

        public Transform xform;

        public Vector3 startPos;

        public Tile source;

        public Tile target;

        public float timeSinceSpawned;

        public float speed;

        public FarmGameScene.Projectile.OnHitDelegate onHit;

        public delegate void OnHitDelegate(Transform obj, Tile fromTile, Tile toTile);
    }

    /// <summary>
    /// JSON shape of a saved level, written by writeLevelData and read by loadLevelData and
    /// updateLevelDataFromBoardData.
    /// </summary>
    private class SaveData
    {
        public GameScene.BasicLevelData levelData;

        public FarmGameScene.FarmLevelData farmLevelData;

        public FarmTutorialData farmTutorialData;
    }
}
