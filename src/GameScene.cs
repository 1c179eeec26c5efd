using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The match-3 level: builds the board from the level's board file, drives the Match3Flow
/// (fill, briefing, input, swap, resolve, refill), keeps score, moves and objectives, and offers
/// the board to the virtual player. Subclasses add the game's own rules through the virtual hooks.
///
/// Coordinates: tile (x, y) has column x and row y, row 0 at the top. At rest the board is drawn
/// with rows going down, the tile (x, y) at world (x, -y). While the flow runs, Update turns the
/// board over (flipBoardCoordinates) so that every board object sits at (x, +y); the subclass's
/// flow callbacks rely on that.
///
/// Layers: layer 1 of a tile holds its occupant (an animal or a cell-filling blocker), layer 0
/// what covers it (a cage, mud, hay).
/// </summary>
public abstract class GameScene : M3BaseScene, VirtualPlayer.VPlayerBridge
{
    private const float HINT_DELAY = 5f;

    private const int MAX_SHUFFLE_TRIES = 100;

    private const float TILE_Z = 1f;

    private const float WALL_Z = -0.2f;

    private static readonly float[] LAYER_Z = { -0.5f, 0f };

    /// <summary>Separates the entries of a row in the board file.</summary>
    public static readonly char[] DataSeparator = { ',', ' ', '\t' };

    /// <summary>One per animal; their Cube.Type is 1 + their index.</summary>
    public Transform[] cubePrefabs;

    /// <summary>The blockers a board file names by index.</summary>
    public Transform[] obstaclePrefabs;

    public Transform[] fxPrefabs;

    public Transform tilePrefab;

    /// <summary>The tile used for board cells holding grass (an ObjectiveTile).</summary>
    public Transform objectiveTilePrefab;

    public Transform wallPrefab;

    /// <summary>Run without the map: the level comes from LevelName and ends in Restart.</summary>
    public bool StandAlone;

    /// <summary>Skips cosmetic tweens (for the virtual player).</summary>
    public bool FastPlay;

    public bool ImprovedHints;

    /// <summary>The board file's name under LevelData/Boards.</summary>
    public string LevelName;

    protected Match3Flow gameFlow;

    protected GameBoard<Transform> gameBoard;

    protected GameStats gameStats;

    protected GameScene.BasicLevelData levelData;

    protected ObjectPool objectPool;

    protected WallGrid wallGrid;

    protected CombinationManager combinationManager;

    protected GameTile<Transform>[] lastSwappedCubes;

    protected List<GameTile<Transform>> hintTiles;

    protected List<GameTile<Transform>> hintSwap;

    protected bool noMoreMoves;

    protected GameTile<Transform> pickedGameTile;

    protected int tileMoveCount;

    protected GUIStyle statsTextStyle;

    private bool inBoardCoordinates;

    private float hintTime;

    private SwapPhase swapPhase;

    private GameTile<Transform>[] pendingMove;

    private int objectiveTilesAtStart;

    private int speedMove = -1;

    private int speedSteps;

    private int nextDelayedSpawnId;

    private List<KeyValuePair<int, GameScene.SpawnDelayData>> delayedSpawns;

    private int[,] tileData;

    private int[,] cubeData;

    private int[,] obstacleData;

    private int[,] overlayData;

    private int[,] wallData;

    private Action<GameStats> onLevelCleared;

    private Action<GameStats> onLevelFailed;

    public delegate void MoveTileDelegate(GameTile<Transform> from, GameTile<Transform> to);

    private enum SwapPhase
    {
        None,
        Swapping,
        SwappingBack
    }

    public GameBoard<Transform> GameBoard
    {
        get { return gameBoard; }
    }

    protected int BoardWidth { get; private set; }

    protected int BoardHeight { get; private set; }

    #region Static helpers

    public static Cube GetCubeFromGameTile(GameTile<Transform> gameTile, int layer = 1)
    {
        Tile tile;
        return GetCubeFromGameTile(gameTile, layer, out tile);
    }

    public static Cube GetCubeFromGameTile(GameTile<Transform> gameTile, int layer, out Tile tile)
    {
        tile = gameTile == null ? null : GetTileFromObject(gameTile.UserData);
        return tile == null ? null : GetCubeFromObject(tile.GetObject(layer));
    }

    public static Tile GetTileFromObject(Transform userData)
    {
        return userData != null ? userData.GetComponent<Tile>() : null;
    }

    public static Cube GetCubeFromObject(Transform obj)
    {
        return obj != null ? obj.GetComponent<Cube>() : null;
    }

    public static Wall GetWallFromObject(Transform obj)
    {
        return obj != null ? obj.GetComponent<Wall>() : null;
    }

    #endregion

    #region Life cycle

    protected virtual void Awake()
    {
        objectPool = new ObjectPool(transform);
        combinationManager = new CombinationManager();
        wallGrid = new WallGrid();
        lastSwappedCubes = new GameTile<Transform>[2];
        hintTiles = new List<GameTile<Transform>>();
        hintSwap = new List<GameTile<Transform>>();
        statsTextStyle = new GUIStyle();
        delayedSpawns = new List<KeyValuePair<int, GameScene.SpawnDelayData>>();
    }

    protected virtual void Start()
    {
        if (!M3InputManager.GetInstance().IsInited)
        {
            M3InputManager.GetInstance().Init(MainCamera);
        }

        initializeObjectPool();
        gameStats = new GameStats(cubePrefabs.Length + obstaclePrefabs.Length + 1);
        gameFlow = new Match3Flow();
        gameFlow.SetTransitionDelegate(initializeBoardTransitionCallback, Match3Flow.GameState.InitializeBoard);
        gameFlow.SetUpdateDelegate(initializeBoardUpdateCallback, Match3Flow.GameState.InitializeBoard);
        gameFlow.SetTransitionDelegate(waitForUserInputTransitionCallback, Match3Flow.GameState.WaitForUserInput);
        gameFlow.SetUpdateDelegate(updateWaitForUserInputCallback, Match3Flow.GameState.WaitForUserInput);
        gameFlow.SetUpdateDelegate(updateProcessInputCallback, Match3Flow.GameState.ProcessInput);
        gameFlow.SetTransitionDelegate(resolveCombinationTransitionCallback, Match3Flow.GameState.ResolveCombination);
        gameFlow.SetUpdateDelegate(updateResolveCombinationCallback, Match3Flow.GameState.ResolveCombination);
        gameFlow.SetUpdateDelegate(updateRefillBoardCallback, Match3Flow.GameState.RefillBoard);
        if (StandAlone)
        {
            loadLevelData();
        }
        else
        {
            setupSelectedLevelData();
        }

        parseBoardData();
        inBoardCoordinateSpace(() => gameFlow.Start(Match3Flow.GameState.InitializeBoard));
        setupCamera();
    }

    /// <summary>
    /// Runs the delayed spawns, then one step of the flow with the board in board coordinates.
    /// </summary>
    protected virtual void Update()
    {
        updateDelayedSpawns();
        if (gameFlow != null)
        {
            inBoardCoordinateSpace(() => gameFlow.Update());
        }
    }

    protected virtual void OnGUI()
    {
        GUI.Label(new Rect(20f, 20f, 200f, 50f), new GUIContent("Score: " + gameStats.Score + "\nMoves: " + gameStats.MoveUsed + "/" + levelData.movesAvailable), statsTextStyle);
    }

    /// <summary>
    /// Pools the prefabs the board spawns.
    /// </summary>
    protected abstract void initializeObjectPool();

    /// <summary>
    /// Sets the camera up for the level, at the end of Start.
    /// </summary>
    protected abstract void setupCamera();

    /// <summary>
    /// Starts again from a new board of the same level; the level file is not read again.
    /// </summary>
    public virtual void Restart()
    {
        gameStats.Reset();
        inBoardCoordinateSpace(() => gameFlow.Start(Match3Flow.GameState.InitializeBoard));
    }

    /// <summary>
    /// Runs the action with the board in board coordinates (y = +row), unless it already is.
    /// </summary>
    private void inBoardCoordinateSpace(Action action)
    {
        if (inBoardCoordinates)
        {
            action();
            return;
        }

        flipBoardCoordinates();
        try
        {
            action();
        }
        finally
        {
            if (inBoardCoordinates)
            {
                flipBoardCoordinates();
            }
        }
    }

    /// <summary>
    /// Turns the board over between its drawn coordinates (y = -row) and board coordinates
    /// (y = +row): tiles, what they hold and the walls.
    /// </summary>
    public virtual void flipBoardCoordinates()
    {
        inBoardCoordinates = !inBoardCoordinates;
        if (gameBoard == null)
        {
            return;
        }

        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            Tile tile = GetTileFromObject(gameTile.UserData);
            flipY(gameTile.UserData);
            flipY(tile.GetObject(0));
            flipY(tile.GetObject(1));
        }

        foreach (Wall wall in wallGrid.AllWalls())
        {
            flipY(wall.transform);
        }
    }

    private static void flipY(Transform obj)
    {
        if (obj != null)
        {
            Vector3 position = obj.position;
            position.y = -position.y;
            obj.position = position;
        }
    }

    #endregion

    #region Level data

    /// <summary>
    /// Loads the board file of the level picked on the map.
    /// </summary>
    protected virtual void setupSelectedLevelData()
    {
        LevelName = LevelDataManager.GetSelectedLevelData().boardName;
        loadLevelData();
    }

    /// <summary>
    /// Reads the board file named LevelName into levelData.
    /// </summary>
    protected abstract void loadLevelData();

    /// <summary>
    /// Reads the layout rows of the board file; the tile rows give the board's size.
    /// </summary>
    protected virtual void parseBoardData()
    {
        BoardHeight = levelData.boardTilesData.Length;
        BoardWidth = levelData.boardTilesData[0].Split(DataSeparator, StringSplitOptions.RemoveEmptyEntries).Length;
        tileData = parseRows(levelData.boardTilesData, 1);
        cubeData = parseRows(levelData.boardCubesData, -1);
        obstacleData = parseRows(levelData.boardObstaclesData, -1);
        overlayData = parseRows(levelData.boardOverlayData, -1);
        wallData = parseRows(levelData.boardWallsData, 0);
    }

    /// <summary>
    /// A [row, column] grid of the rows' numbers; missing rows or entries give the fallback.
    /// </summary>
    private int[,] parseRows(string[] rows, int fallback)
    {
        int[,] grid = new int[BoardHeight, BoardWidth];
        for (int y = 0; y < BoardHeight; y++)
        {
            string[] entries = rows != null && y < rows.Length ? rows[y].Split(DataSeparator, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            for (int x = 0; x < BoardWidth; x++)
            {
                int value;
                grid[y, x] = x < entries.Length && int.TryParse(entries[x], out value) ? value : fallback;
            }
        }

        return grid;
    }

    public abstract void writeLevelData(JsonWriter writer, GameScene gameScene);

    /// <summary>
    /// Editor tool: copies what the board file says about a level into the level's data.
    /// </summary>
    protected virtual void updateLevelDataFromBoardData(LevelData lvlData, object boardData)
    {
        if (string.IsNullOrEmpty(lvlData.boardName))
        {
            lvlData.boardName = LevelName;
        }
    }

    /// <summary>
    /// Editor tool: brings every level of the pack up to date with its board file.
    /// </summary>
    public abstract void UpdateLevelDataPack();

    #endregion

    #region Board building

    /// <summary>
    /// Makes the board, a tile per cell (grass where the board file says so, a hidden tile for a
    /// hole) and the walls.
    /// </summary>
    protected virtual void createGameBoard()
    {
        gameBoard = new GameBoard<Transform>(BoardWidth, BoardHeight);
        wallGrid.Reset(BoardWidth, BoardHeight);
        objectiveTilesAtStart = 0;
        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            int x = (int)gameTile.X;
            int y = (int)gameTile.Y;
            int code = tileData[y, x];
            Transform prefab = code >= 2 ? objectiveTilePrefab : tilePrefab;
            Transform tileObject = (Transform)UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, TILE_Z), Quaternion.identity);
            tileObject.parent = transform;
            Tile tile = tileObject.GetComponent<Tile>();
            tile.IsNormal = code != 0;
            tileObject.gameObject.SetActive(tile.IsNormal);
            ObjectiveTile objectiveTile = tile as ObjectiveTile;
            if (objectiveTile != null)
            {
                objectiveTile.Level = code - 1;
                objectiveTilesAtStart++;
            }

            gameTile.UserData = tileObject;
            if ((wallData[y, x] & 1) != 0)
            {
                placeWall(x, y, Wall.Dir.Right, new Vector3(x + 0.5f, y, WALL_Z));
            }

            if ((wallData[y, x] & 2) != 0)
            {
                placeWall(x, y, Wall.Dir.Bottom, new Vector3(x, y + 0.5f, WALL_Z));
            }
        }
    }

    private void placeWall(int x, int y, Wall.Dir side, Vector3 position)
    {
        Transform wallObject = (Transform)UnityEngine.Object.Instantiate(wallPrefab, position, Quaternion.identity);
        wallObject.parent = transform;
        wallGrid.SetWall(x, y, side, wallObject.GetComponent<Wall>());
    }

    /// <summary>
    /// Places the board file's blockers and cubes and fills the other cells with random animals that
    /// make no line; the animals drop in from above the board.
    /// </summary>
    protected virtual void setupStartingCubes()
    {
        int[,] types = new int[BoardWidth, BoardHeight];
        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            int x = (int)gameTile.X;
            int y = (int)gameTile.Y;
            bool covered = overlayData[y, x] >= 0 && !obstacleBlocker(overlayData[y, x]).IsCombinable;
            types[x, y] = obstacleData[y, x] >= 0 || covered ? -1 : cubeData[y, x] >= 0 ? prefabType(cubePrefabs[cubeData[y, x]]) : 0;
        }

        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            int x = (int)gameTile.X;
            int y = (int)gameTile.Y;
            Tile tile = GetTileFromObject(gameTile.UserData);
            if (!tile.IsNormal)
            {
                continue;
            }

            if (overlayData[y, x] >= 0)
            {
                tile.SetObject(spawnCube(obstaclePrefabs[overlayData[y, x]], new Vector3(x, y, LAYER_Z[0])), 0);
            }

            if (obstacleData[y, x] >= 0)
            {
                tile.SetObject(spawnCube(obstaclePrefabs[obstacleData[y, x]], new Vector3(x, y, LAYER_Z[1])), 1);
                continue;
            }

            int index = cubeData[y, x] >= 0 ? cubeData[y, x] : randomCubeIndex(types, x, y);
            if (types[x, y] == 0)
            {
                types[x, y] = prefabType(cubePrefabs[index]);
            }

            Transform cube = spawnCube(cubePrefabs[index], new Vector3(x, y - BoardHeight, LAYER_Z[1]));
            tile.SetObject(cube, 1);
            ((TweenedCube)GetCubeFromObject(cube)).Move(x, y, CubeSpawnComplete, false);
        }
    }

    /// <summary>
    /// A weighted random animal whose type makes no line of three with the known types around (x, y).
    /// </summary>
    private int randomCubeIndex(int[,] types, int x, int y)
    {
        List<int> allowed = spawnableIndices().Where(i => !makesLine(types, x, y, prefabType(cubePrefabs[i]))).ToList();
        return allowed.Count > 0 ? weightedPick(allowed) : randomSpawnIndex();
    }

    private bool makesLine(int[,] types, int x, int y, int type)
    {
        return runLength(types, x, y, -1, 0, type) + runLength(types, x, y, 1, 0, type) >= 2
            || runLength(types, x, y, 0, -1, type) + runLength(types, x, y, 0, 1, type) >= 2;
    }

    /// <summary>How many cells from (x, y) along (dx, dy) have the type.</summary>
    private int runLength(int[,] types, int x, int y, int dx, int dy, int type)
    {
        int length = 0;
        for (int cx = x + dx, cy = y + dy; cx >= 0 && cy >= 0 && cx < BoardWidth && cy < BoardHeight && types[cx, cy] == type; cx += dx, cy += dy)
        {
            length++;
        }

        return length;
    }

    private int randomSpawnIndex()
    {
        return weightedPick(spawnableIndices().ToList());
    }

    /// <summary>The cube prefabs new animals may be.</summary>
    private IEnumerable<int> spawnableIndices()
    {
        return Enumerable.Range(0, cubePrefabs.Length).Where(i => spawnWeight(i) > 0);
    }

    private int weightedPick(List<int> indices)
    {
        int total = indices.Sum(i => spawnWeight(i));
        int roll = UnityEngine.Random.Range(0, total);
        foreach (int i in indices)
        {
            roll -= spawnWeight(i);
            if (roll < 0)
            {
                return i;
            }
        }

        return indices[0];
    }

    private int spawnWeight(int cubeIndex)
    {
        int[] weights = levelData.cubeSpawnWeights;
        return weights == null || weights.Length == 0 ? 1 : cubeIndex < weights.Length ? weights[cubeIndex] : 0;
    }

    private static int prefabType(Transform prefab)
    {
        return prefab.GetComponent<Cube>().Type;
    }

    private Blocker obstacleBlocker(int index)
    {
        return obstaclePrefabs[index].GetComponent<Blocker>();
    }

    /// <summary>
    /// A pooled copy of the prefab at the position, with its state cleared.
    /// </summary>
    private Transform spawnCube(Transform prefab, Vector3 position)
    {
        Transform obj = objectPool.Spawn(prefab, position, Quaternion.identity);
        Cube cube = GetCubeFromObject(obj);
        if (cube != null)
        {
            cube.Reset();
        }

        return obj;
    }

    /// <summary>
    /// Removes every object of the current board.
    /// </summary>
    private void clearBoard()
    {
        if (gameBoard != null)
        {
            foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
            {
                Tile tile = GetTileFromObject(gameTile.UserData);
                for (int layer = 0; layer < 2; layer++)
                {
                    Transform obj = tile.GetObject(layer);
                    if (obj != null)
                    {
                        despawnCube(obj, tile, layer);
                    }
                }

                UnityEngine.Object.Destroy(gameTile.UserData.gameObject);
            }

            foreach (Wall wall in wallGrid.AllWalls())
            {
                UnityEngine.Object.Destroy(wall.gameObject);
            }
        }

        gameBoard = null;
        noMoreMoves = false;
        pickedGameTile = null;
        pendingMove = null;
        swapPhase = SwapPhase.None;
        lastSwappedCubes[0] = null;
        lastSwappedCubes[1] = null;
        hintTiles.Clear();
        hintSwap.Clear();
        delayedSpawns.Clear();
        combinationManager.Clear();
    }

    #endregion

    #region Flow: initialize

    protected virtual void initializeBoardTransitionCallback(GameFlow.State fromState)
    {
        clearBoard();
        createGameBoard();
        setupStartingCubes();
    }

    protected virtual GameFlow.State initializeBoardUpdateCallback()
    {
        if (isCubesMoving())
        {
            return gameFlow.GetState(Match3Flow.GameState.InitializeBoard);
        }

        return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
    }

    #endregion

    #region Flow: input

    protected virtual void waitForUserInputTransitionCallback(GameFlow.State fromState)
    {
        pickedGameTile = null;
        swapPhase = SwapPhase.None;
        hintTime = 0f;
        noMoreMoves = !hasValidMoves();
    }

    /// <summary>
    /// Shuffles a board without moves, shows the hint after a while, and picks the animal the
    /// player presses.
    /// </summary>
    protected virtual GameFlow.State updateWaitForUserInputCallback()
    {
        GameFlow.State wait = gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        if (noMoreMoves)
        {
            if (shouldShuffleBoard())
            {
                shuffleBoard();
            }

            return wait;
        }

        if (isCubesShuffling())
        {
            return wait;
        }

        GameTile<Transform>[] move = pendingMove;
        pendingMove = null;
        if (move != null && isSwappable(move[0]) && isSwappable(move[1]))
        {
            pickedGameTile = move[0];
            swapCubes(move[0], move[1]);
            swapPhase = SwapPhase.Swapping;
            return gameFlow.GetState(Match3Flow.GameState.ProcessInput);
        }

        hintTime += M3Time.deltaTime;
        if (hintTime >= HINT_DELAY)
        {
            hintTime = 0f;
            foreach (GameTile<Transform> gameTile in hintTiles)
            {
                if (GetCubeFromGameTile(gameTile) is TweenedCube)
                {
                    playHintForTile(gameTile);
                }
            }
        }

        if (M3InputManager.GetInstance().GetInputPressed() && CanMove())
        {
            GameTile<Transform> gameTile = tileAtInput();
            if (gameTile != null && isSwappable(gameTile))
            {
                pickedGameTile = gameTile;
                OnCubeSelected(GetCubeFromGameTile(gameTile));
                hintTime = 0f;
                return gameFlow.GetState(Match3Flow.GameState.ProcessInput);
            }
        }

        return wait;
    }

    /// <summary>
    /// Swaps the picked animal with the neighbour the pointer moves (or is released) onto; a swap
    /// that makes no line is swapped back. Releasing anywhere else drops the pick.
    /// </summary>
    protected virtual GameFlow.State updateProcessInputCallback()
    {
        GameFlow.State processInput = gameFlow.GetState(Match3Flow.GameState.ProcessInput);
        if (swapPhase == SwapPhase.Swapping)
        {
            if (isCubesMoving())
            {
                return processInput;
            }

            if (combinationManager.FindCombinations(gameBoard, getMatchKey))
            {
                combinationManager.Clear();
                swapPhase = SwapPhase.None;
                pickedGameTile = null;
                gameStats.TrackMove();
                return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
            }

            swapPhase = SwapPhase.SwappingBack;
            swapCubes(lastSwappedCubes[1], lastSwappedCubes[0]);
            return processInput;
        }

        if (swapPhase == SwapPhase.SwappingBack)
        {
            if (isCubesMoving())
            {
                return processInput;
            }

            swapPhase = SwapPhase.None;
            lastSwappedCubes[0] = null;
            lastSwappedCubes[1] = null;
            pickedGameTile = null;
            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        }

        M3InputManager input = M3InputManager.GetInstance();
        bool held = input.GetInputHold();
        GameTile<Transform> target = tileAtInput();
        if (target != null && (held || input.GetInputReleased()) && GameTile<Transform>.Distance(pickedGameTile, target) == 1
            && isSwappable(target) && shouldSwipe((int)target.X, (int)target.Y) && !HaveWallBetween(pickedGameTile, target))
        {
            OnCubeDeselected(GetCubeFromGameTile(pickedGameTile));
            swapCubes(pickedGameTile, target);
            swapPhase = SwapPhase.Swapping;
            return processInput;
        }

        if (!held)
        {
            OnCubeDeselected(GetCubeFromGameTile(pickedGameTile));
            pickedGameTile = null;
            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        }

        return processInput;
    }

    private GameTile<Transform> tileAtInput()
    {
        Vector2 position = getInputPosition();
        int x = (int)Math.Floor(position.x);
        int y = (int)Math.Floor(position.y);
        return gameBoard.IsPositionValid(x, y) ? gameBoard[x, y] : null;
    }

    /// <summary>
    /// The pointer in board coordinates: tile (x, y) covers [x, x + 1) x [y, y + 1).
    /// </summary>
    protected Vector2 getInputPosition()
    {
        Vector2 world = M3InputManager.GetInstance().GetInputPosition();
        return new Vector2(world.x + 0.5f, -world.y + 0.5f);
    }

    /// <summary>
    /// Whether the player may swap toward tile (x, y).
    /// </summary>
    protected abstract bool shouldSwipe(int x, int y);

    /// <summary>
    /// Exchanges the occupants of two tiles; both slide to their new tile.
    /// </summary>
    protected virtual void swapCubes(GameTile<Transform> gameTileA, GameTile<Transform> gameTileB)
    {
        Tile tileA = GetTileFromObject(gameTileA.UserData);
        Tile tileB = GetTileFromObject(gameTileB.UserData);
        Transform objectA = tileA.GetObject(1);
        Transform objectB = tileB.GetObject(1);
        tileA.SetObject(objectB, 1);
        tileB.SetObject(objectA, 1);
        ((TweenedCube)GetCubeFromObject(objectA)).Move((int)gameTileB.X, (int)gameTileB.Y, CubeSwapComplete, false);
        ((TweenedCube)GetCubeFromObject(objectB)).Move((int)gameTileA.X, (int)gameTileA.Y, CubeSwapComplete, false);
        lastSwappedCubes[0] = gameTileA;
        lastSwappedCubes[1] = gameTileB;
    }

    protected abstract void OnCubeSelected(Cube cube);

    protected abstract void OnCubeDeselected(Cube cube);

    protected abstract void CubeSwapComplete(Cube cube, bool isHorizontal);

    protected abstract void CubeFallComplete(Cube cube, bool isHorizontal);

    protected abstract void CubeSpawnComplete(Cube cube, bool isHorizontal);

    /// <summary>
    /// True while the player may pick and swap: the board is waiting for input and nothing moves.
    /// </summary>
    public virtual bool CanMove()
    {
        GameFlow.State state = gameFlow == null ? null : gameFlow.CurrentState;
        return state != null
            && (state.Id == (int)Match3Flow.GameState.WaitForUserInput || state.Id == (int)Match3Flow.GameState.ProcessInput)
            && !isCubesMoving() && !isCubesCombining() && !isCubesShuffling();
    }

    #endregion

    #region Flow: resolve and refill

    /// <summary>
    /// Finds the lines on the settled board and combines them.
    /// </summary>
    protected virtual void resolveCombinationTransitionCallback(GameFlow.State fromState)
    {
        if (combinationManager.FindCombinations(gameBoard, getMatchKey))
        {
            updateCubeCombinations();
        }
    }

    /// <summary>
    /// Combines what combinationManager found, then clears it and the swapped pair.
    /// </summary>
    protected abstract void updateCubeCombinations();

    /// <summary>
    /// Waits for the combines and moves to end, then refills the holes, resolves new lines, or
    /// hands over to the player.
    /// </summary>
    protected virtual GameFlow.State updateResolveCombinationCallback()
    {
        GameFlow.State resolve = gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        despawnDestroyedCube();
        if (isCubesCombining() || isCubesMoving())
        {
            return resolve;
        }

        if (fillHoles(null, false) > 0)
        {
            return gameFlow.GetState(Match3Flow.GameState.RefillBoard);
        }

        if (combinationManager.FindCombinations(gameBoard, getMatchKey))
        {
            updateCubeCombinations();
            return resolve;
        }

        return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
    }

    protected virtual GameFlow.State updateRefillBoardCallback()
    {
        tileMoveCount = 0;
        updateCubesFall(countMoveTileCallback);
        if (tileMoveCount == 0 && !isCubesMoving())
        {
            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        return gameFlow.GetState(Match3Flow.GameState.RefillBoard);
    }

    protected void countMoveTileCallback(GameTile<Transform> from, GameTile<Transform> to)
    {
        tileMoveCount++;
    }

    /// <summary>
    /// One gravity pass: every empty cell takes the nearest animal above it, or a new animal from
    /// above the board when nothing blocks the column; when nothing can fall straight down, cells
    /// under a blocker take an animal from above-left or above-right.
    /// </summary>
    protected void updateCubesFall(GameScene.MoveTileDelegate moveCallback)
    {
        fillHoles(moveCallback, true);
    }

    /// <summary>
    /// The number of moves the gravity pass makes (when apply is set) or whether it would make any.
    /// </summary>
    private int fillHoles(GameScene.MoveTileDelegate moveCallback, bool apply)
    {
        int moves = 0;
        for (int x = 0; x < BoardWidth; x++)
        {
            int spawned = 0;
            for (int y = BoardHeight - 1; y >= 0; y--)
            {
                if (!isEmptyCell(x, y))
                {
                    continue;
                }

                int sourceY = y - 1;
                while (sourceY >= 0 && (!tileAt(x, sourceY).IsNormal || tileAt(x, sourceY).GetObject(1) == null))
                {
                    sourceY--;
                }

                if (sourceY >= 0 && !canFall(x, sourceY))
                {
                    continue;
                }

                if (!apply)
                {
                    return 1;
                }

                moves++;
                if (sourceY >= 0)
                {
                    fall(x, sourceY, x, y, moveCallback);
                }
                else
                {
                    Transform cube = spawnCube(cubePrefabs[randomSpawnIndex()], new Vector3(x, getDropHeightForRow(x) - spawned, LAYER_Z[1]));
                    spawned++;
                    tileAt(x, y).SetObject(cube, 1);
                    ((TweenedCube)GetCubeFromObject(cube)).Move(x, y, CubeSpawnComplete, false);
                    if (moveCallback != null)
                    {
                        moveCallback(null, gameBoard[x, y]);
                    }
                }
            }
        }

        if (moves > 0)
        {
            return moves;
        }

        for (int y = BoardHeight - 1; y >= 1; y--)
        {
            for (int x = 0; x < BoardWidth; x++)
            {
                if (!isEmptyCell(x, y))
                {
                    continue;
                }

                foreach (int sourceX in new[] { x - 1, x + 1 })
                {
                    if (sourceX < 0 || sourceX >= BoardWidth || !tileAt(sourceX, y - 1).IsNormal || !canFall(sourceX, y - 1))
                    {
                        continue;
                    }

                    if (!apply)
                    {
                        return 1;
                    }

                    moves++;
                    fall(sourceX, y - 1, x, y, moveCallback);
                    break;
                }
            }
        }

        return moves;
    }

    private void fall(int fromX, int fromY, int toX, int toY, GameScene.MoveTileDelegate moveCallback)
    {
        Tile from = tileAt(fromX, fromY);
        Transform obj = from.GetObject(1);
        from.SetObject(null, 1);
        tileAt(toX, toY).SetObject(obj, 1);
        ((TweenedCube)GetCubeFromObject(obj)).Move(toX, toY, CubeFallComplete, false);
        if (moveCallback != null)
        {
            moveCallback(gameBoard[fromX, fromY], gameBoard[toX, toY]);
        }
    }

    private Tile tileAt(int x, int y)
    {
        return GetTileFromObject(gameBoard[x, y].UserData);
    }

    private bool isEmptyCell(int x, int y)
    {
        Tile tile = tileAt(x, y);
        return tile.IsNormal && tile.GetObject(1) == null;
    }

    /// <summary>An animal that is free to fall: not busy and not held by a layer-0 blocker.</summary>
    private bool canFall(int x, int y)
    {
        Tile tile = tileAt(x, y);
        Cube cube = GetCubeFromObject(tile.GetObject(1));
        return cube is TweenedCube && !cube.IsCombining && !cube.IsDestroyed && !(GetCubeFromObject(tile.GetObject(0)) is Blocker);
    }

    /// <summary>
    /// The board-coordinate y at which new cubes for column x appear before falling in.
    /// </summary>
    protected abstract float getDropHeightForRow(int x);

    /// <summary>
    /// Removes the cubes whose combine or break has ended, with the effect at each if given.
    /// Collected animals count toward their cube objective.
    /// </summary>
    protected void despawnDestroyedCube(int fxPrefabIndex = -1)
    {
        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            Tile tile = GetTileFromObject(gameTile.UserData);
            for (int layer = 0; layer < 2; layer++)
            {
                Transform obj = tile.GetObject(layer);
                Cube cube = GetCubeFromObject(obj);
                if (cube == null || !cube.IsDestroyed)
                {
                    continue;
                }

                if (fxPrefabIndex >= 0)
                {
                    spawnFx(fxPrefabIndex, new Vector3(gameTile.X, gameTile.Y, -1f));
                }

                if (!(cube is Blocker) && !LevelCleared())
                {
                    gameStats.TrackStat(prefabIndex(cubePrefabs, cube), 1);
                }

                despawnCube(obj, tile, layer);
            }
        }
    }

    protected void despawnCube(Transform obj, Tile tile, int layer)
    {
        tile.SetObject(null, layer);
        objectPool.Despawn(obj);
    }

    protected bool isCubesCombining()
    {
        return allCubes().Any(c => c.IsCombining);
    }

    protected bool isCubesMoving()
    {
        return allCubes().Any(c => c is TweenedCube && ((TweenedCube)c).IsMoving);
    }

    private IEnumerable<Cube> allCubes()
    {
        if (gameBoard == null)
        {
            yield break;
        }

        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            Tile tile = GetTileFromObject(gameTile.UserData);
            for (int layer = 0; layer < 2; layer++)
            {
                Cube cube = GetCubeFromObject(tile.GetObject(layer));
                if (cube != null)
                {
                    yield return cube;
                }
            }
        }
    }

    /// <summary>
    /// Cubes move at normal speed on a fresh move and faster with each later step of its chain.
    /// </summary>
    protected void adjustCubeSpeed()
    {
        if (gameStats.MoveUsed != speedMove)
        {
            speedMove = gameStats.MoveUsed;
            speedSteps = 0;
        }
        else
        {
            speedSteps++;
        }

        Cube.CubeSpeedMultiplier = Math.Min(1f + 0.1f * speedSteps, 2f);
    }

    /// <summary>
    /// The match key of a tile: the type of an animal that can match, else -1. An animal under a
    /// cage or mud matches (the match frees it); one hidden in hay does not.
    /// </summary>
    private int getMatchKey(GameTile<Transform> gameTile)
    {
        Tile tile = GetTileFromObject(gameTile.UserData);
        Cube cube = tile.IsNormal ? GetCubeFromObject(tile.GetObject(1)) : null;
        if (!(cube is TweenedCube) || cube.IsCombining || cube.IsDestroyed || cube.IsHidden)
        {
            return -1;
        }

        Blocker cover = GetCubeFromObject(tile.GetObject(0)) as Blocker;
        return cover != null && !cover.IsCombinable ? -1 : cube.Type;
    }

    /// <summary>An animal the player may move: not combining, shown, and not under a layer-0 blocker.</summary>
    private bool isSwappable(GameTile<Transform> gameTile)
    {
        Tile tile = GetTileFromObject(gameTile.UserData);
        TweenedCube cube = tile.IsNormal ? GetCubeFromObject(tile.GetObject(1)) as TweenedCube : null;
        return cube != null && !cube.IsCombining && !cube.IsDestroyed && !cube.IsHidden
            && !(GetCubeFromObject(tile.GetObject(0)) is Blocker);
    }

    #endregion

    #region Moves, hints and shuffle

    /// <summary>
    /// Finds the moves on the board and keeps the first as the hint.
    /// </summary>
    protected virtual bool hasValidMoves()
    {
        hintTiles.Clear();
        hintSwap.Clear();
        int count = FindAllPossibleMoves(move =>
        {
            if (hintSwap.Count > 0)
            {
                return;
            }

            hintTiles.AddRange(move.Tiles.Cast<GameTile<Transform>>());
            hintSwap.Add((GameTile<Transform>)move.From);
            hintSwap.Add((GameTile<Transform>)move.To);
        });
        return count > 0;
    }

    protected abstract void playHintForTile(GameTile<Transform> gameTile);

    /// <summary>
    /// Every swap of two neighbouring animals that makes a line, one move per line it makes.
    /// </summary>
    public int FindAllPossibleMoves(IGameBoard.OnNewMoveFoundDelegate NewFound)
    {
        bool[,] movable;
        return findMoves(boardKeys(out movable), movable, NewFound);
    }

    /// <summary>
    /// Every tile's match key, and whether its animal may be moved.
    /// </summary>
    private int[,] boardKeys(out bool[,] movable)
    {
        int[,] keys = new int[BoardWidth, BoardHeight];
        movable = new bool[BoardWidth, BoardHeight];
        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            keys[gameTile.X, gameTile.Y] = getMatchKey(gameTile);
            movable[gameTile.X, gameTile.Y] = isSwappable(gameTile);
        }

        return keys;
    }

    private int findMoves(int[,] keys, bool[,] movable, IGameBoard.OnNewMoveFoundDelegate newFound)
    {
        int count = 0;
        foreach (GameTile<Transform> a in gameBoard.AllTilesByRow())
        {
            foreach (GameTile<Transform> b in new[] { neighbour(a, 1, 0), neighbour(a, 0, 1) })
            {
                if (b == null || !movable[a.X, a.Y] || !movable[b.X, b.Y] || keys[a.X, a.Y] == keys[b.X, b.Y] || HaveWallBetween(a, b))
                {
                    continue;
                }

                swapKeys(keys, a, b);
                count += reportLines(keys, a, b, a, b, newFound);
                count += reportLines(keys, a, b, b, a, newFound);
                swapKeys(keys, a, b);
            }
        }

        return count;
    }

    private GameTile<Transform> neighbour(GameTile<Transform> gameTile, int dx, int dy)
    {
        int x = (int)gameTile.X + dx;
        int y = (int)gameTile.Y + dy;
        return gameBoard.IsPositionValid(x, y) ? gameBoard[x, y] : null;
    }

    private static void swapKeys(int[,] keys, GameTile<Transform> a, GameTile<Transform> b)
    {
        int key = keys[a.X, a.Y];
        keys[a.X, a.Y] = keys[b.X, b.Y];
        keys[b.X, b.Y] = key;
    }

    /// <summary>
    /// Reports the lines the cube from origin makes where it lands (destination), on keys that
    /// already hold the swap.
    /// </summary>
    private int reportLines(int[,] keys, GameTile<Transform> from, GameTile<Transform> to, GameTile<Transform> origin, GameTile<Transform> destination, IGameBoard.OnNewMoveFoundDelegate newFound)
    {
        int count = 0;
        int key = keys[destination.X, destination.Y];
        foreach (int[] axis in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
        {
            List<IGameTile> line = new List<IGameTile> { origin };
            foreach (int sign in new[] { -1, 1 })
            {
                for (GameTile<Transform> t = neighbour(destination, sign * axis[0], sign * axis[1]); t != null && keys[t.X, t.Y] == key; t = neighbour(t, sign * axis[0], sign * axis[1]))
                {
                    line.Add(t);
                }
            }

            if (line.Count >= 3)
            {
                count++;
                if (newFound != null)
                {
                    newFound(new IGameBoard.Move { From = from, To = to, Tiles = line });
                }
            }
        }

        return count;
    }

    protected abstract bool shouldShuffleBoard();

    /// <summary>
    /// Redeals the movable animals so that no line stands and a move exists.
    /// </summary>
    protected virtual void shuffleBoard()
    {
        List<GameTile<Transform>> tiles = gameBoard.AllTilesByRow().Where(isSwappable).ToList();
        List<Transform> objects = tiles.Select(t => GetTileFromObject(t.UserData).GetObject(1)).ToList();
        bool[,] movable;
        int[,] keys = boardKeys(out movable);

        List<Transform> order = objects;
        for (int attempt = 0; attempt < MAX_SHUFFLE_TRIES; attempt++)
        {
            order = objects.OrderBy(o => UnityEngine.Random.value).ToList();
            for (int i = 0; i < tiles.Count; i++)
            {
                keys[tiles[i].X, tiles[i].Y] = GetCubeFromObject(order[i]).Type;
            }

            bool hasLine = combinationManager.FindCombinations(gameBoard, t => keys[t.X, t.Y]);
            combinationManager.Clear();
            if (!hasLine && findMoves(keys, movable, null) > 0)
            {
                break;
            }
        }

        for (int i = 0; i < tiles.Count; i++)
        {
            GetTileFromObject(tiles[i].UserData).SetObject(order[i], 1);
            if (order[i] != objects[i])
            {
                moveCubeForShuffle(GetCubeFromObject(order[i]), (int)tiles[i].X, (int)tiles[i].Y);
            }
        }

        noMoreMoves = !hasValidMoves();
    }

    protected abstract void moveCubeForShuffle(Cube cube, int targetX, int targetY);

    protected abstract bool isCubesShuffling();

    #endregion

    #region Blockers, walls and effects

    /// <summary>
    /// Takes a level off the blocker; a blocker broken for good counts toward its obstacle
    /// objective (until the level is cleared) and scores.
    /// </summary>
    protected virtual void breakBlocker(Blocker blocker, float delay = 0f)
    {
        if (blocker.IsBreaking || blocker.Level <= 0)
        {
            return;
        }

        blocker.Break(delay);
        if (blocker.Level == 0)
        {
            if (!LevelCleared())
            {
                gameStats.TrackStat(getStatIndex(blocker), 1);
            }

            gameStats.TrackScore(blocker.Score);
        }
    }

    /// <summary>
    /// Breaks the blockers that break by a combine next to them, where a neighbouring animal is
    /// combining and no wall stands between.
    /// </summary>
    protected void breakBlockerByCombineRadius()
    {
        foreach (GameTile<Transform> gameTile in gameBoard.AllTilesByRow())
        {
            for (int layer = 1; layer >= 0; layer--)
            {
                Blocker blocker = GetCubeFromGameTile(gameTile, layer) as Blocker;
                if (blocker == null || !blocker.BreakableByCombineRadius || blocker.IsBreaking || blocker.Level <= 0)
                {
                    continue;
                }

                foreach (GameTile<Transform> other in gameBoard.AdjacentTiles((int)gameTile.X, (int)gameTile.Y))
                {
                    Cube cube = GetCubeFromGameTile(other);
                    if (cube is TweenedCube && cube.IsCombining && !HaveWallBetween(gameTile, other))
                    {
                        breakBlocker(blocker);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A matched animal under a layer-0 blocker stays; a cage or mud over it breaks instead.
    /// True if the tile has such a blocker.
    /// </summary>
    protected bool tryBreakCombinableCage(GameTile<Transform> gameTile)
    {
        Blocker blocker = GetCubeFromGameTile(gameTile, 0) as Blocker;
        if (blocker == null)
        {
            return false;
        }

        if (blocker.IsCombinable && !blocker.IsBreaking)
        {
            breakBlocker(blocker);
        }

        return true;
    }

    protected void breakWall(Wall.Dir dir, int x, int y)
    {
        Wall wall = wallGrid.GetWall(x, y, dir);
        if (wall != null && !wall.IsBreaking)
        {
            wall.Break();
        }
    }

    /// <summary>
    /// Puts the layer's object of the tile at its layer's depth plus the offset.
    /// </summary>
    protected void offsetZOrder(GameTile<Transform> gameTile, int layer, float offset)
    {
        Transform obj = GetTileFromObject(gameTile.UserData).GetObject(layer);
        if (obj != null)
        {
            Vector3 position = obj.position;
            position.z = LAYER_Z[layer] + offset;
            obj.position = position;
        }
    }

    /// <summary>
    /// An effect at a position given in board coordinates (y = +row); with a delay it is spawned
    /// later and null is returned.
    /// </summary>
    protected abstract Transform spawnFx(int prefabIndex, Vector3 spawnPos, float delay = 0f);

    /// <summary>
    /// An effect at a position; flipY turns a board-coordinate y into the drawn one.
    /// </summary>
    protected abstract Transform spawnFx(int prefabIndex, Vector3 spawnPos, Quaternion rotation, bool flipY, float delay = 0f);

    protected void delaySpawn(Transform prefab, Vector3 position, Quaternion rotation, float delay)
    {
        GameScene.SpawnDelayData data = new GameScene.SpawnDelayData { prefab = prefab, position = position, rotation = rotation, timeLeft = delay };
        delayedSpawns.Add(new KeyValuePair<int, GameScene.SpawnDelayData>(nextDelayedSpawnId++, data));
    }

    private void updateDelayedSpawns()
    {
        foreach (KeyValuePair<int, GameScene.SpawnDelayData> entry in delayedSpawns.ToList())
        {
            entry.Value.timeLeft -= M3Time.deltaTime;
            if (entry.Value.timeLeft <= 0f)
            {
                delayedSpawns.Remove(entry);
                onExecuteDelayedSpawnEvent(entry.Key, entry.Value);
            }
        }
    }

    protected abstract void onExecuteDelayedSpawnEvent(int id, GameScene.SpawnDelayData data);

    #endregion

    #region Objectives and statistics

    protected bool OutOfMoves()
    {
        return gameStats.MoveUsed >= levelData.movesAvailable;
    }

    public abstract int MovesUsed();

    public int CalculateScore()
    {
        return gameStats.Score;
    }

    /// <summary>
    /// Statistics: one counter per cube prefab (animals collected), one per obstacle prefab
    /// (blockers broken for good), then one for grass collected.
    /// </summary>
    protected int getStatIndex(Blocker blocker)
    {
        int index = prefabIndex(obstaclePrefabs, blocker);
        return index < 0 ? -1 : cubePrefabs.Length + index;
    }

    protected int getStatIndex(Tile tile)
    {
        return cubePrefabs.Length + obstaclePrefabs.Length;
    }

    /// <summary>
    /// The prefab of an object (a copy named "name(Clone)", or the prefab itself), or -1.
    /// </summary>
    private static int prefabIndex(Transform[] prefabs, Component obj)
    {
        string name = obj.name.EndsWith("(Clone)") ? obj.name.Substring(0, obj.name.Length - "(Clone)".Length) : obj.name;
        return Array.FindIndex(prefabs, p => p.name == name);
    }

    /// <summary>
    /// The Type of the cube prefab with that name (or whose name starts with it), or -1.
    /// </summary>
    protected int getCubeTypeFromName(string name)
    {
        Transform prefab = cubePrefabs.FirstOrDefault(p => p.name == name) ?? cubePrefabs.FirstOrDefault(p => p.name.StartsWith(name));
        return prefab != null ? prefabType(prefab) : -1;
    }

    protected int totalObjectiveTiles()
    {
        return objectiveTilesAtStart;
    }

    protected int remainingObjectiveTiles()
    {
        return gameBoard.AllTilesByRow().Count(t => GetTileFromObject(t.UserData) is ObjectiveTile && ((ObjectiveTile)GetTileFromObject(t.UserData)).Level > 0);
    }

    public bool IsObjectiveTilesCleared()
    {
        return remainingObjectiveTiles() == 0;
    }

    protected bool scoreObjectiveCleared()
    {
        return gameStats.Score >= levelData.scoreObjective;
    }

    protected bool collectCubesObjectivesCleared()
    {
        return statsReached(levelData.collectCubesObjectives, cubePrefabs.Length, 0);
    }

    protected bool breakObstaclesObjectivesCleared()
    {
        return statsReached(levelData.breakObstaclesObjectives, obstaclePrefabs.Length, cubePrefabs.Length);
    }

    /// <summary>
    /// Whether each objective i (of the first count) is met by statistic firstStat + i; an
    /// objective beyond them is met only if it asks for nothing.
    /// </summary>
    private bool statsReached(int[] objectives, int count, int firstStat)
    {
        if (objectives == null)
        {
            return true;
        }

        for (int i = 0; i < objectives.Length; i++)
        {
            if ((i < count ? gameStats.GetStat(firstStat + i) : 0) < objectives[i])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The grass objective asks for every grass tile of the board.
    /// </summary>
    protected bool collectObjectiveTilesCleared()
    {
        return levelData.collectObjectiveTile <= 0 || IsObjectiveTilesCleared();
    }

    public virtual bool LevelCleared()
    {
        return scoreObjectiveCleared() && collectCubesObjectivesCleared() && breakObstaclesObjectivesCleared() && collectObjectiveTilesCleared();
    }

    /// <summary>
    /// Adds the progress of the score, cube, obstacle and grass objectives the level has.
    /// </summary>
    public virtual void FillObjectivesStats(List<GameScene.ObjectiveData> Objectives)
    {
        if (levelData.scoreObjective > 0)
        {
            Objectives.Add(new GameScene.ObjectiveData { iCollected = gameStats.Score, iRequired = levelData.scoreObjective, sName = "Score" });
        }

        addPrefabObjectives(Objectives, levelData.collectCubesObjectives, cubePrefabs, 0, " collected");
        addPrefabObjectives(Objectives, levelData.breakObstaclesObjectives, obstaclePrefabs, cubePrefabs.Length, " broken");

        if (levelData.collectObjectiveTile > 0)
        {
            Objectives.Add(new GameScene.ObjectiveData { iCollected = totalObjectiveTiles() - remainingObjectiveTiles(), iRequired = totalObjectiveTiles(), sName = "Grass collected" });
        }
    }

    /// <summary>
    /// An entry per prefab that has a non-zero objective, counted by statistic firstStat + its index.
    /// </summary>
    private void addPrefabObjectives(List<GameScene.ObjectiveData> objectives, int[] required, Transform[] prefabs, int firstStat, string suffix)
    {
        for (int i = 0; required != null && i < required.Length && i < prefabs.Length; i++)
        {
            if (required[i] > 0)
            {
                objectives.Add(new GameScene.ObjectiveData { iCollected = gameStats.GetStat(firstStat + i), iRequired = required[i], sName = prefabs[i].name + suffix });
            }
        }
    }

    protected void OnLevelCleared()
    {
        if (onLevelCleared != null)
        {
            onLevelCleared(gameStats);
        }
    }

    protected void OnNoMoreMoves()
    {
        if (onLevelFailed != null)
        {
            onLevelFailed(gameStats);
        }
    }

    public abstract void ExitLevel();

    public abstract void DisableGUI();

    public abstract void EnableGUI();

    #endregion

    #region VirtualPlayer.VPlayerBridge

    public bool LoadLevel(string levelName)
    {
        if (string.IsNullOrEmpty(FileManager.LoadAppFile(GameBoardData.BoardFolder + levelName + ".json")))
        {
            return false;
        }

        LevelName = levelName;
        loadLevelData();
        parseBoardData();
        Restart();
        return true;
    }

    public bool CanMakeMove()
    {
        return gameFlow != null && gameFlow.CurrentState == gameFlow.GetState(Match3Flow.GameState.WaitForUserInput) && pendingMove == null && CanMove();
    }

    /// <summary>
    /// Swaps the two tiles' animals as a player's swipe would, on the next frame of input wait
    /// (dropped if the board has changed under it by then).
    /// </summary>
    public bool EmulatePlayerMove(IGameTile SwapFrom, IGameTile SwapTo)
    {
        GameTile<Transform> from = SwapFrom as GameTile<Transform>;
        GameTile<Transform> to = SwapTo as GameTile<Transform>;
        if (!CanMakeMove() || from == null || to == null || GameTile<Transform>.Distance(from, to) != 1
            || !isSwappable(from) || !isSwappable(to) || HaveWallBetween(from, to))
        {
            return false;
        }

        pendingMove = new[] { from, to };
        return true;
    }

    public void SetupEndLevelActions(Action<GameStats> OnLevelCleared, Action<GameStats> OnLevelFailed)
    {
        onLevelCleared = OnLevelCleared;
        onLevelFailed = OnLevelFailed;
    }

    public string GetLevelName()
    {
        return LevelName;
    }

    public IGameBoard GetGameBoard()
    {
        return gameBoard;
    }

    public bool IsObjectiveTile(IGameTile tile)
    {
        ObjectiveTile objectiveTile = GetTileFromObject(gameBoard[(int)tile.X, (int)tile.Y].UserData) as ObjectiveTile;
        return objectiveTile != null && objectiveTile.Level > 0;
    }

    public bool IsBlocker(IGameTile tile)
    {
        GameTile<Transform> gameTile = gameBoard[(int)tile.X, (int)tile.Y];
        return GetCubeFromGameTile(gameTile, 0) is Blocker || GetCubeFromGameTile(gameTile, 1) is Blocker;
    }

    public bool IsBreakableObstacle(IGameTile tile)
    {
        Blocker blocker = GetCubeFromGameTile(gameBoard[(int)tile.X, (int)tile.Y], 1) as Blocker;
        return blocker != null && blocker.BreakableByCombineRadius;
    }

    public bool HaveWallBetween(IGameTile a, IGameTile b)
    {
        return wallGrid.GetWallInBetween((int)a.X, (int)a.Y, (int)b.X, (int)b.Y) != Wall.Dir.None;
    }

    public void FillGatheredStatistics(List<CollectedStat> Stats)
    {
        List<GameScene.ObjectiveData> objectives = new List<GameScene.ObjectiveData>();
        FillObjectivesStats(objectives);
        Stats.AddRange(objectives.Select(o => new CollectedStat { Name = o.sName, Collected = o.iCollected, Required = o.iRequired }));
    }

    #endregion

    #region Nested types

    /// <summary>
    /// The level part of a board file. The layout rows hold one entry per column:
    /// boardTilesData 0 = hole, 1 = tile, 2 or more = grass of that many minus one layers;
    /// boardCubesData -1 = random animal, i = cubePrefabs[i];
    /// boardObstaclesData -1 = none, i = obstaclePrefabs[i] in the cell (layer 1);
    /// boardOverlayData -1 = none, i = obstaclePrefabs[i] over the cell's animal (layer 0);
    /// boardWallsData bit 1 = wall on the right side, bit 2 = wall on the bottom side.
    /// cubeSpawnWeights gives each cube prefab's weight among new animals (0 = never; none = equal).
    /// </summary>
    [Serializable]
    public class BasicLevelData
    {
        public int movesAvailable;

        public int scoreObjective;

        public int[] starsRequirements;

        public int[] collectCubesObjectives;

        public int[] breakObstaclesObjectives;

        public int collectObjectiveTile;

        public string[] boardTilesData;

        public string[] boardCubesData;

        public string[] boardObstaclesData;

        public string[] boardOverlayData;

        public string[] boardWallsData;

        public int[] cubeSpawnWeights;
    }

    public class SpawnDelayData
    {
        public Transform prefab;

        public Vector3 position;

        public Quaternion rotation;

        public float timeLeft;
    }

    public class ObjectiveData
    {
        public int iCollected;

        public int iRequired;

        public string sName;
    }

    #endregion
}
