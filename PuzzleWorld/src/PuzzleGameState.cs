/*
 * Runs one puzzle session. Screens are built once from the setup info, Activate creates the
 * puzzle, and each frame either hands control to the current substate (opening, win, lose or
 * tutorial sequence) or advances the puzzle, game screen and open menus. Event handlers mostly set
 * flags (resumeGame, goBackToMenu) that Update or the state machine read later. SetSubstate swaps
 * substates and pauses the puzzle while one runs, and the finish handlers clear the substate and
 * resume play. PuzzleGameResult records how the session ended. SetUpStateInfo must precede
 * Activate, and Deactivate releases what Activate attached.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PuzzleSetupInfo;
using PuzzleGame;
using GUI2D;

namespace PuzzleWorld
{
    /// <summary>
    /// Record of how a puzzle session ended, read after the state finishes; a fresh instance
    /// reports QuitReason Playing, Nation.None, no name and zero time left.
    /// </summary>
    public class PuzzleGameResult
    {
        private EPuzzleGameStateOutput quitReason = EPuzzleGameStateOutput.Playing;
        private bool isWorldTourPuzzle = false;
        private Nation nation = Nation.None;
        private string puzzleName = null;
        private float timeLeft = 0.0f;

        #region Properties

        public float TimeLeft
        {
            get { return this.timeLeft; }
            set { this.timeLeft = value; }
        }

        public bool IsWorldTourPuzzle
        {
            get { return this.isWorldTourPuzzle; }
            set { this.isWorldTourPuzzle = value; }
        }

        public Nation Nation
        {
            get { return this.nation; }
            set { this.nation = value; }
        }

        public string PuzzleName
        {
            get { return this.puzzleName; }
            set { this.puzzleName = value; }
        }

        public EPuzzleGameStateOutput QuitReason
        {
            get { return this.quitReason; }
            set { this.quitReason = value; }
        }

        #endregion

        #region Constructor

        public PuzzleGameResult()
        {
            Reset();
        }

        #endregion
                
        /// <summary>
        /// Restores the defaults of every field except IsWorldTourPuzzle, which keeps whatever
        /// SetUpStateInfo last copied in.
        /// </summary>
        public void Reset()
        {
            this.timeLeft = 0.0f;
            this.nation = Nation.None;
            this.puzzleName = null;
            this.quitReason = EPuzzleGameStateOutput.Playing;
        }
    }



    public class PuzzleGameState : IGameState
    {
        /// <summary>
        /// Created once and reused across sessions; Activate resets it, so after a session it
        /// describes only that session.
        /// </summary>
        private PuzzleGameResult puzzleResult = new PuzzleGameResult();

        /// <summary>
        /// Held only between SetUpStateInfo and Activate; Activate sets it to null once the puzzle
        /// has been built from it.
        /// </summary>
        private PuzzleGameSetupInfo puzzleSetupInfo = null;
        private Puzzle puzzle = null;
        private InputManager inputManager = null;
        private GameScreen gameScreen = null;
        private GameMenuScreen gameMenuScreen = null;
        private GameMenuOptionsScreen gameOptionsScreen = null;
        private LosePuzzleScreen losePuzzleScreen = null;
        private WinPuzzleScreen winPuzzleScreen = null;
        private DisconnectionNotificationScreen disconnectionScreen = null;
        private TutorialStateManager tutorialStateManager = null;
        private TutorialScreen tutorialScreen = null;
        /// <summary>
        /// Set when the session should end; exposed as ShouldChangeState so the state machine
        /// switches back to the menu.
        /// </summary>
        private bool goBackToMenu = false;
        /// <summary>
        /// While true, Update gives the puzzle zero elapsed time, so the puzzle clock stands still.
        /// </summary>
        private bool waitingForEndOfGameConfirmation = false;
        /// <summary>
        /// Deferred resume request: handlers set it, and the next Update calls Puzzle.Resume before
        /// anything else runs.
        /// </summary>
        private bool resumeGame = false;
        /// <summary>
        /// The running overlay sequence, or null during normal play; while set, it gets Update
        /// instead of the puzzle.
        /// </summary>
        private IPuzzleGameSubstate substateObj = null;

        #region Properties

        /// <summary>
        /// True from Activate until Deactivate, since those two methods set and clear the puzzle
        /// reference.
        /// </summary>
        public virtual bool Active
        {
            get { return (!(this.puzzle == null)); }
        }

        public virtual bool ShouldChangeState
        {
            get { return this.goBackToMenu; }
        }

        public Puzzle Puzzle
        {
            get { return this.puzzle; }
        }

        public GameScreen GameScreen
        {
            get { return this.gameScreen; }
        }

        public PuzzleGameResult PuzzleResult
        {
            get { return this.puzzleResult; }
        }

        public EPuzzleGameSubstate Substate
        {
            // Reports Playing whenever no substate is running.
            get { if(this.substateObj != null) return this.substateObj.Substate; return EPuzzleGameSubstate.Playing; }
        }

        #endregion

        #region Constructors

        public PuzzleGameState()
        {
        }

        public PuzzleGameState(PuzzleGameSetupInfo setupInfo)
        {
            SetUpStateInfo(setupInfo);
        }

        /// <summary>
        /// Copies the session identity into the result, then builds every screen against the full
        /// screen rectangle and loads each screen's resources at once. The state machine calls it
        /// at setup and again before each new game, and it must run before Activate.
        /// </summary>
        public void SetUpStateInfo(PuzzleGameSetupInfo setupInfo)
        {
            this.puzzleSetupInfo = setupInfo;
            this.inputManager = setupInfo.InputManager;
            this.puzzleResult.IsWorldTourPuzzle = this.puzzleSetupInfo.IsWorldTourPuzzle;
            this.puzzleResult.Nation = this.puzzleSetupInfo.Nation;
            this.puzzleResult.PuzzleName = this.puzzleSetupInfo.PuzzleName;
            
            // Create the required screens
            Rectangle screenRect = new Rectangle(0, 0, setupInfo.ScreenSize.Width, setupInfo.ScreenSize.Height);

            this.gameScreen = new GameScreen(
                setupInfo.Game.Content,
                setupInfo.Game.GraphicsDevice,
                setupInfo.SpriteBatch,
                setupInfo.InputManager,
                screenRect);

            this.gameScreen.LoadResources();

            this.gameMenuScreen = new GameMenuScreen(
                setupInfo.Game.Content,
                setupInfo.Game.GraphicsDevice,
                setupInfo.SpriteBatch,
                setupInfo.InputManager,
                screenRect);

            this.gameMenuScreen.LoadResources();

            // The options screen is the only one that also receives the options and the profile
            // manager.
            this.gameOptionsScreen = new GameMenuOptionsScreen(
                setupInfo.Game.Content,
                setupInfo.Game.GraphicsDevice,
                setupInfo.SpriteBatch,
                setupInfo.InputManager,
                screenRect,
                setupInfo.Options,
                setupInfo.ProfileManager);

            this.gameOptionsScreen.LoadResources();

            losePuzzleScreen = new LosePuzzleScreen(
                setupInfo.Game.Content,
                setupInfo.Game.GraphicsDevice,
                setupInfo.SpriteBatch,
                setupInfo.InputManager,
                screenRect);

            losePuzzleScreen.LoadResources();


            winPuzzleScreen = new WinPuzzleScreen(
                setupInfo.Game.Content,
                setupInfo.Game.GraphicsDevice,
                setupInfo.SpriteBatch,
                setupInfo.InputManager,
                screenRect);

            winPuzzleScreen.LoadResources();


            disconnectionScreen = new DisconnectionNotificationScreen(
                setupInfo.Game.Content,
                setupInfo.Game.GraphicsDevice,
                setupInfo.SpriteBatch,
                setupInfo.InputManager,
                screenRect);

            disconnectionScreen.LoadResources();

            tutorialScreen = new TutorialScreen(
                setupInfo.Game.Content,
                setupInfo.Game.GraphicsDevice,
                setupInfo.SpriteBatch,
                setupInfo.InputManager,
                screenRect);

            tutorialScreen.LoadResources();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Per-frame driver. A running substate takes over the whole frame. Otherwise a pending
        /// tutorial screen is started, or normal play advances the puzzle, the game screen and
        /// whichever in-game menus are open.
        /// </summary>
        public void Update(float timeElapsedInSecs)
        {
            // Checked first so that a resume requested by a handler during the previous frame
            // takes effect before the puzzle is updated.
            if (resumeGame)
            {
                this.puzzle.Resume();
                resumeGame = false;
            }

            // Update substates
            if (this.substateObj != null)
            {
                // Only the substate advances here; the puzzle and game screen stay frozen until it
                // finishes and SetSubstate(null) clears it.
                this.substateObj.Update(timeElapsedInSecs);            
            }
            // If the tutorial state manager is ready to show a screen,
            // show it
            else if (tutorialStateManager != null && tutorialStateManager.ShowingTutorialScreen)
            {
                // Starting the tutorial screen through SetSubstate also pauses the puzzle and
                // disables the game screen.
                tutorialStateManager.SetUpTutorialScreen();
                SetSubstate(new TutorialScreenSubstate(puzzle, tutorialScreen));

            }
            else
            {
                // If the game is not active, and the puzzle is not paused, pause it
                if (!puzzle.SetupInfo.Game.IsActive && !puzzle.Paused)
                {
                    // Losing window focus opens the in-game menu, which pauses the puzzle; the
                    // Paused check keeps this from firing every frame while the window stays
                    // unfocused.
                    OnShowInGameMenu(null, null);
                }

                // Adjust the elapsed time passed to the puzzle (0.0)
                // if still waiting for the end of game confirmation
                float elapsed = (waitingForEndOfGameConfirmation) ? 0.0f : timeElapsedInSecs;


                // Update the puzzle
                this.puzzle.Update(elapsed);

                // Update the game screen
                this.gameScreen.Update(timeElapsedInSecs);


                // Check if we are still waiting for an end of game confirmation
                if (waitingForEndOfGameConfirmation)
                {
                    // Example: with the flag set and a 0.016 s frame, the puzzle got 0 while the
                    // game screen and menus still got 0.016, so the screens keep animating while
                    // the puzzle clock holds.
                    CheckForEndOfGameConfirmation();
                }

                #region In-game menus update

                // Menus update after the puzzle. A resume they trigger waits for the next Update,
                // but a back-to-menu request is seen by the state machine right after this call
                // returns.
                if (this.gameMenuScreen.Active)
                {
                    this.gameMenuScreen.Update(timeElapsedInSecs);
                }

                if (this.gameOptionsScreen.Active)
                {
                    this.gameOptionsScreen.Update(timeElapsedInSecs);
                }

                #endregion
            }
        }

        /// <summary>
        /// Draws in a fixed order: the puzzle, the game screen, the active substate, then every
        /// overlay screen whose Active flag is set.
        /// </summary>
        public void Render(float timeElapsedInSecs)
        {
            this.puzzle.Render(timeElapsedInSecs);
            this.gameScreen.Render(timeElapsedInSecs);

            // Render substates
            if (this.substateObj != null)
            {
                this.substateObj.Render(timeElapsedInSecs);
            }

            #region Render in-game menus if they are active

            if (this.gameMenuScreen.Active)
            {
                this.gameMenuScreen.Render(timeElapsedInSecs);
            }

            if (this.gameOptionsScreen.Active)
            {
                this.gameOptionsScreen.Render(timeElapsedInSecs);
            }

            // The lose and tutorial substates have empty Render methods, so their screens appear
            // only through these Active checks.
            if (this.losePuzzleScreen.Active)
            {
                this.losePuzzleScreen.Render(timeElapsedInSecs);
            }

            if (this.winPuzzleScreen.Active)
            {
                this.winPuzzleScreen.Render(timeElapsedInSecs);
            }

            if (this.disconnectionScreen.Active)
            {
                this.disconnectionScreen.Render(timeElapsedInSecs);
            }

            if (this.tutorialScreen.Active)
            {
                this.tutorialScreen.Render(timeElapsedInSecs);
            }

            #endregion            
        }

        /// <summary>
        /// Builds the puzzle from the stored setup info, wires screens and events, resets the
        /// result and starts the opening sequence. It reads puzzleSetupInfo and then discards it,
        /// so SetUpStateInfo must come first.
        /// </summary>
        public void Activate(PuzzleWorldMenu.LoadingProgress loadingProgress)
        {
            // Create the puzzle object(s)
            if (!puzzleSetupInfo.IsOnlineGame)
            {
                if (!puzzleSetupInfo.IsTutorial)
                {
                    // Offline non-tutorial sessions get a plain Puzzle; tutorials get a
                    // PuzzleTutorial, which is passed around as a Puzzle.
                    this.puzzle = new Puzzle(this.puzzleSetupInfo, loadingProgress);
                }
                else
                {
                    // Just show the tutorial
                    this.puzzle = new PuzzleTutorial(puzzleSetupInfo, loadingProgress);
                }
            }
            else
            {
                throw new Exception("No implemented yet!!");
            }

            // Create the tutorial state manager at this point, if needed
            if (puzzleSetupInfo.IsTutorial)
            {
                loadingProgress.UpdateProgress("Creating tutorial manager...");

                // Subscribed so that finishing the whole tutorial sets goBackToMenu through
                // OnTutorialCompleted.
                tutorialStateManager = new TutorialStateManager(this.puzzle, this.tutorialScreen);
                tutorialStateManager.FinishedTutorial +=
                    new OnPuzzleEvent(OnTutorialCompleted);
            }

            // The setup info is not needed anymore
            this.puzzleSetupInfo = null;

            #region Activate the in-game screens

            // From here on the puzzle's own SetupInfo is the only source of setup data, because
            // the field above is now null.
            this.gameScreen.Puzzle = this.puzzle;
            this.gameScreen.Activate();

            this.winPuzzleScreen.Puzzle = this.puzzle;
            this.losePuzzleScreen.Puzzle = this.puzzle;

            this.disconnectionScreen.Puzzle = this.puzzle;

            tutorialScreen.Puzzle = this.puzzle;

            #endregion
            
            // Registration needs the puzzle to exist, so it comes after creation; Deactivate
            // undoes it first.
            RegisterToEvents();

            // Reset clears nation and name, so they are taken again from the puzzle's setup info.
            this.puzzleResult.Reset();
            this.puzzleResult.Nation = this.puzzle.SetupInfo.Nation;
            this.puzzleResult.PuzzleName = this.puzzle.SetupInfo.PuzzleName;

            // Clearing both flags lets a reused instance start a new session without reporting
            // ShouldChangeState at once.
            goBackToMenu = false;
            waitingForEndOfGameConfirmation = false;

            // If not in online mode, move on to the starting sequence stuff
            if (!puzzle.SetupInfo.IsOnlineGame)
            {
                if (!puzzle.SetupInfo.IsTutorial)
                {
                    // Every offline session starts inside a substate, so the puzzle begins paused
                    // with the game screen disabled until that substate finishes.
                    SetSubstate(new PuzzleInitialSeqSubstate(this.puzzle));
                }
                else
                {
                    // Set up the tutorial screen
                    tutorialStateManager.SetUpTutorialScreen();
                    // The manager prepares the tutorial's first screen before the substate
                    // activates that screen.
                    SetSubstate(new TutorialScreenSubstate(
                        this.puzzle, this.tutorialScreen));
                }
            }
            else
            {
                SetSubstate(null);
            }
        }

        /// <summary>
        /// Reverses Activate. It drops events and the substate, unloads the puzzle, clears puzzle
        /// and stats references from every screen, releases the tutorial manager and deactivates
        /// whichever screens are open. Afterwards Active is false, and SetUpStateInfo must run
        /// again before the next Activate.
        /// </summary>
        public void Deactivate(PuzzleWorldMenu.LoadingProgress loadingProgress)
        {
            UnregisterToEvents();

            // Dropping the substate here also unloads it, which releases its handlers while the
            // puzzle still holds its setup info.
            SetSubstate(null);

            // Clean up game resources
            this.puzzle.UnloadResources();

            // Remove the puzzle reference from screens
            gameScreen.Puzzle = null;
            // The stats were assigned by PuzzleWon or PuzzleLost and are cleared along with the
            // puzzle reference.
            losePuzzleScreen.Puzzle = null;
            losePuzzleScreen.PuzzleStats = null;
            winPuzzleScreen.Puzzle = null;
            winPuzzleScreen.PuzzleStats = null;
            disconnectionScreen.Puzzle = null;
            tutorialScreen.Puzzle = null;

            this.puzzle = null;
            this.puzzleSetupInfo = null;
            
            // Unsubscribe from tutorial manager events and discard it
            if (this.tutorialStateManager != null)
            {
                // Removing the handler with a newly built delegate works because C# delegates
                // compare equal on target and method, so this cancels the one added in Activate.
                this.tutorialStateManager.UnloadResources();

                this.tutorialStateManager.FinishedTutorial -=
                    new OnPuzzleEvent(OnTutorialCompleted);

                this.tutorialStateManager = null;
            }
            
            // Deactivate the screens
            this.gameScreen.Deactivate();

            // Only open screens are deactivated here; the game screen is always deactivated above
            // because Activate always activates it.
            if (this.gameMenuScreen.Active)
            {
                this.gameMenuScreen.Deactivate();
            }

            if (this.gameOptionsScreen.Active)
            {
                this.gameOptionsScreen.Deactivate();
            }

            if (this.losePuzzleScreen.Active)
            {
                this.losePuzzleScreen.Deactivate();
            }

            if (this.winPuzzleScreen.Active)
            {
                this.winPuzzleScreen.Deactivate();
            }

            if (this.disconnectionScreen.Active)
            {
                this.disconnectionScreen.Deactivate();
            }

            if (this.tutorialScreen.Active)
            {
                this.tutorialScreen.Deactivate();
            }

            // Forces a full collection once the puzzle, substate and tutorial manager are no
            // longer referenced here.
            GC.Collect();
        }

        /// <summary>
        /// Puzzle time-out and completion drive the lose and win paths, game-screen and menu
        /// buttons drive the in-game menu, and a gamepad disconnect opens the menu.
        /// </summary>
        public void RegisterToEvents()
        {
            #region Register to puzzle events

            this.puzzle.TimeFinishedEvent += new OnPuzzleEvent(OnTimeFinished);
            this.puzzle.PuzzleFinishedEvent += new OnPuzzleEvent(OnPuzzleFinished);

            #endregion

            #region Register to screens events

            this.gameScreen.ShowInGameMenuEvent += new OnInGameEvent(this.OnShowInGameMenu);
            this.gameScreen.ShowPreviousRowOfPiecesEvent += new OnInGameEvent(this.OnShowPreviousRowOfPieces);
            this.gameScreen.ShowNextRowOfPiecesEvent += new OnInGameEvent(this.OnShowNextRowOfPieces);

            this.gameMenuScreen.ResumeGameEvent +=
                new OnInGameEvent(OnResumeGame);
            this.gameMenuScreen.ShowOptionsScreenEvent +=
                new OnInGameEvent(OnShowOptions);
            this.gameMenuScreen.BackToMenuEvent +=
                new OnInGameEvent(OnGoBackToMenu);

            // Leaving the options screen reuses OnShowInGameMenu, which closes options and reopens
            // the main in-game menu even though the puzzle is already paused.
            this.gameOptionsScreen.BackToGameMenuEvent +=
                new OnInGameEvent(this.OnShowInGameMenu);

            #endregion

            this.inputManager.GamePadDisconnectedEvent +=
                new OnGamePadEvent(OnGamePadDisconnected);
        }

        public void UnregisterToEvents()
        {

            #region Unregister from puzzle events

            this.puzzle.TimeFinishedEvent -= new OnPuzzleEvent(OnTimeFinished);
            this.puzzle.PuzzleFinishedEvent -= new OnPuzzleEvent(OnPuzzleFinished);
            
            #endregion

            #region Unregister from screens events

            this.gameScreen.ShowInGameMenuEvent -= new OnInGameEvent(this.OnShowInGameMenu);
            this.gameMenuScreen.ResumeGameEvent -= new OnInGameEvent(OnResumeGame);
            this.gameMenuScreen.ShowOptionsScreenEvent -= new OnInGameEvent(OnShowOptions);
            this.gameMenuScreen.BackToMenuEvent -= new OnInGameEvent(OnGoBackToMenu);

            this.gameOptionsScreen.BackToGameMenuEvent -= new OnInGameEvent(this.OnShowInGameMenu);

            #endregion

            this.inputManager.GamePadDisconnectedEvent -=
                new OnGamePadEvent(OnGamePadDisconnected);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Swaps the running substate. The outgoing one loses the finish handler that matches its
        /// Substate value and is then unloaded. The incoming one gets the handler for its type, the
        /// game screen is disabled and the puzzle is paused. Passing null only clears the slot; the
        /// caller must resume play and re-enable the game screen, as the finish handlers do.
        /// </summary>
        private void SetSubstate(IPuzzleGameSubstate newSubstate)
        {
            // Clear up the old state, if any
            if (this.substateObj != null)
            {
                // Unsubscribe from events
                switch (this.substateObj.Substate)
                {
                    case (EPuzzleGameSubstate.InitialSequence):
                        {
                            this.substateObj.OnSubstateFinished -=
                                new OnPuzzleGameSubstateFinished(
                                OnInitialSubstateFinished);
                            break;
                        }
                    case (EPuzzleGameSubstate.LoseSequence):
                        {
                            this.substateObj.OnSubstateFinished -=
                                new OnPuzzleGameSubstateFinished(
                                OnLoseSubstateFinished);
                            break;
                        }
                    case (EPuzzleGameSubstate.WinSequence):
                        {
                            this.substateObj.OnSubstateFinished -=
                                new OnPuzzleGameSubstateFinished(
                                OnWinSubstateFinished);
                            break;
                        }
                    case (EPuzzleGameSubstate.DisconnectionNotification):
                        {
                            this.substateObj.OnSubstateFinished -=
                                new OnPuzzleGameSubstateFinished(
                                OnDisconnectionSubstateFinished);
                            break;
                        }
                    case (EPuzzleGameSubstate.TutorialScreen):
                        {
                            this.substateObj.OnSubstateFinished -=
                                new OnPuzzleGameSubstateFinished(
                                OnTutorialScreenFinished);
                            break;
                        }
                }

                // Unloaded only after unsubscribing, because UnloadResources clears the substate's
                // references.
                this.substateObj.UnloadResources();
            }

            // Assign the new state
            if (newSubstate != null)
            {
                // Subscribe to events, if any
                switch (newSubstate.Substate)
                {
                    case (EPuzzleGameSubstate.InitialSequence):
                        {
                            newSubstate.OnSubstateFinished +=
                                new OnPuzzleGameSubstateFinished(
                                OnInitialSubstateFinished);
                            break;
                        }
                    case (EPuzzleGameSubstate.LoseSequence):
                        {
                            newSubstate.OnSubstateFinished +=
                                new OnPuzzleGameSubstateFinished(
                                OnLoseSubstateFinished);
                            break;
                        }
                    case (EPuzzleGameSubstate.WinSequence):
                        {
                            newSubstate.OnSubstateFinished +=
                                new OnPuzzleGameSubstateFinished(
                                OnWinSubstateFinished);
                            break;
                        }
                    case (EPuzzleGameSubstate.DisconnectionNotification):
                        {
                            newSubstate.OnSubstateFinished +=
                                new OnPuzzleGameSubstateFinished(
                                OnDisconnectionSubstateFinished);
                            break;
                        }
                    case (EPuzzleGameSubstate.TutorialScreen):
                        {
                            newSubstate.OnSubstateFinished +=
                                new OnPuzzleGameSubstateFinished(
                                OnTutorialScreenFinished);
                            break;
                        }
                }

                // Disable the game screen and pause the puzzle
                this.gameScreen.Enable(false);
                // Any non-null substate pauses play, including one whose Substate value matches no
                // case above and so gets no finish handler.
                this.puzzle.Pause();
            }

            this.substateObj = newSubstate;
        }

        private void CheckForEndOfGameConfirmation()
        {
        }

        private void PuzzleWon()
        {
            // The stats are handed to the win screen before the substate activates that screen.
            winPuzzleScreen.PuzzleStats = this.puzzle.PuzzleStats;
            SetSubstate(new PuzzleWinSeqSubstate(this.puzzle, this.winPuzzleScreen));
        }

        private void PuzzleLost()
        {
            // The stats are handed to the lose screen before the substate activates that screen.
            losePuzzleScreen.PuzzleStats = this.puzzle.PuzzleStats;
            SetSubstate(new PuzzleLoseSeqSubstate(this.puzzle, this.losePuzzleScreen));
        }

        #endregion

        #region Event handlers

        #region Puzzle events

        /// <summary>
        /// Running out of time ends an offline session as a loss; online sessions ignore it here.
        /// </summary>
        public void OnTimeFinished(object sender, PuzzleEventArgs args)
        {
            // Only call PuzzleLost if not in online game.
            if (!puzzle.SetupInfo.IsOnlineGame)
            {
                PuzzleLost();
            }
        }

        public void OnPuzzleFinished(object sender, PuzzleEventArgs args)
        {
            // Only call PuzzleWon if not in online game.
            if (!puzzle.SetupInfo.IsOnlineGame)
            {
                PuzzleWon();
            }
        }

        #endregion

        #region Menu events

        public void OnConnectionLost(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Opens the in-game menu and pauses the puzzle. If the puzzle is already paused it returns
        /// early, unless the options screen is open; that case is the way back from options, so it
        /// closes options and shows the menu. This keeps repeated requests from reopening the menu
        /// while play is already paused.
        /// </summary>
        public void OnShowInGameMenu(object sender, EventArgs args)
        {
            if (this.puzzle.Paused && !gameOptionsScreen.Active)
            {
                return;
            }

            // Pause the game
            this.puzzle.Pause();

            // Hide/Show menu
            if (this.gameOptionsScreen.Active)
            {
                this.gameOptionsScreen.Deactivate();
            }

            if (!this.gameMenuScreen.Active)
            {
                this.gameMenuScreen.Activate();
            }
        }

        public void OnResumeGame(object sender, EventArgs args)
        {
            // Turn off the menu screen and resume game
            this.gameMenuScreen.Deactivate();
            // Resume is deferred: Update calls Puzzle.Resume at the start of the next frame.
            this.resumeGame = true;
        }

        /// <summary>
        /// Records a voluntary quit; the state machine sees goBackToMenu right after the current
        /// Update and returns to the menu.
        /// </summary>
        public void OnGoBackToMenu(object sender, EventArgs args)
        {
            this.puzzleResult.QuitReason = EPuzzleGameStateOutput.QuitThroughMenu;
            this.goBackToMenu = true;
        }

        public void OnShowOptions(object sender, EventArgs args)
        {
            // Switch between screens
            if (this.gameMenuScreen.Active)
            {
                this.gameMenuScreen.Deactivate();
            }

            // Activated even if the main menu was already closed, so the options screen always
            // ends up open.
            this.gameOptionsScreen.Activate();
        }

        #endregion

        #region Substates events

        /// <summary>
        /// Ends the opening sequence: clears the substate, applies the puzzle's default masks,
        /// re-enables the game screen and schedules the resume for the next Update.
        /// </summary>
        public void OnInitialSubstateFinished(object sender, EventArgs args)
        {
            // Resume game
            SetSubstate(null);
            this.puzzle.SetDefaultMasks();
            this.resumeGame = true;
            this.gameScreen.Enable(true);
        }

        public void OnLoseSubstateFinished(object sender, EventArgs args)
        {
            this.puzzleResult.QuitReason = EPuzzleGameStateOutput.LosePuzzle;
            // TimeLeft is read from the puzzle when the lose sequence ends, not when it started.
            this.puzzleResult.TimeLeft = this.puzzle.TimeRemaining;
            this.goBackToMenu = true;
        }

        /// <summary>
        /// Same as the lose path but records a win; both end the session instead of resuming play.
        /// </summary>
        public void OnWinSubstateFinished(object sender, EventArgs args)
        {
            this.puzzleResult.QuitReason = EPuzzleGameStateOutput.WinPuzzle;
            this.puzzleResult.TimeLeft = this.puzzle.TimeRemaining;
            this.goBackToMenu = true;
        }

        public void OnDisconnectionSubstateFinished(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Unlike the win and lose handlers this returns to play, and the tutorial continues after
        /// each screen until the manager reports FinishedTutorial.
        /// </summary>
        public void OnTutorialScreenFinished(object sender, EventArgs args)
        {
            // Simply continue playing
            SetSubstate(null);
            this.resumeGame = true;
            this.gameScreen.Enable(true);
        }

        /// <summary>
        /// Ends the session without setting a QuitReason, so the result keeps the Playing value set
        /// by Activate's Reset.
        /// </summary>
        public void OnTutorialCompleted(object sender, PuzzleEventArgs args)
        {
            this.goBackToMenu = true;
        }

        #endregion

        #region Game screen events

        public void OnShowPreviousRowOfPieces(object sender, EventArgs args)
        {
            this.puzzle.ShowPreviousRowOfPieces();
        }

        public void OnShowNextRowOfPieces(object sender, EventArgs args)
        {
            this.puzzle.ShowNextRowOfPieces();
        }

        #endregion

        /// <summary>
        /// Ignored while paused, so a disconnect during a substate or with the menu open changes
        /// nothing; otherwise it opens the in-game menu.
        /// </summary>
        public virtual void OnGamePadDisconnected(object sender, GamePadEventArgs args)
        {
            if (this.puzzle.Paused)
                return;

            // Pop the menu up
            OnShowInGameMenu(null, null);
        }
        
        #endregion
    }
}
