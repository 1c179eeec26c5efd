using System.Collections.Generic;
using System;

namespace VirtualPlayer
{
    /**
     * This is the bridge that sits between the game's code, and the engine.
     * I guess, maybe I should use mediator pattern instead, so this isn't so intrusive.
     * Having to run all of this once per game port is not a nice idea. Sigh.
     */
    public interface VPlayerBridge
    {
        /// <summary>
        /// Called by Virtual player
        /// What should tell the game to load/start level by given name.
        /// Note that you are free to setup your own FOLDER VIRTUAL STRUCTURE
        /// in this project.
        /// 
        /// Recommended: Fill in Addressables group by group.
        /// </summary>
        bool LoadLevel(string levelName);
        /// <summary>
        /// Called by Virtual player
        /// Called when agent should issue to the game that game should be restarted.
        /// </summary>
        void Restart();
        /// <summary>
        /// Called by Virtual player
        /// Called to ask the game if agent should check the game board.
        /// </summary>
        bool CanMakeMove();

        /// <summary>
        /// Called by Virtual player
        /// This will issue the game to enumerate all possible moves that can be made
        /// based on its current state.
        /// </summary>
        /// <returns>Number of possible moves found</returns>
        int FindAllPossibleMoves(IGameBoard.OnNewMoveFoundDelegate NewFound);
        /// <summary>
        /// Called by Virtual player
        /// Issued calls the game to make a move between given tiles.
        /// It's responsibility of the game to accept or refuse move
        /// though, since it only knows about the game objects.
        /// </summary>
        bool EmulatePlayerMove(IGameTile SwapFrom, IGameTile SwapTo);
        /// <summary>
        /// Called by Virtual player
        /// 
        /// NOTE that this is only function that should be almost entirely implemented.
        /// VirtualPlayer will call this to setup its own listener for the end level/game.
        /// 
        /// </summary>
        void SetupEndLevelActions(Action<GameStats> OnLevelCleared, Action<GameStats> OnLevelFailed);


        /// <summary>
        /// Called by Virtual player
        /// Yeah, uses this to get level name. Technically it's safe to return null.
        /// </summary>
        string GetLevelName();
        /// <summary>
        /// Called by Virtual player
        /// Uses it to get referene to game board.
        /// </summary>
        IGameBoard GetGameBoard();

        /// <summary>
        /// Called by Virtual player
        /// Uses this to check whether the tile holds a level objective.
        /// </summary>
        bool IsObjectiveTile(IGameTile tile);
        /// <summary>
        /// Called by Virtual player
        /// Called on tile click.. Uses this to check for blockers.
        /// </summary>
        bool IsBlocker(IGameTile tile);
        /// <summary>
        /// Called by Virtual player
        /// Called on tile click.. Uses this to check for breakable objects like 3d bombs.
        /// </summary>
        bool IsBreakableObstacle(IGameTile tile);
        /// <summary>
        /// Called by Virtual player
        /// Having to ask game code if there is wall which block agent to interact
        /// is so intrusive. I know!
        /// </summary>
        bool HaveWallBetween(IGameTile a, IGameTile b);

        /// <summary>
        /// Called by Virtual player when agent wishes to collect some data.
        /// WARNING: You have to track this yourself.
        /// </summary>
        void FillGatheredStatistics(List<CollectedStat> Stats);
    }
}
