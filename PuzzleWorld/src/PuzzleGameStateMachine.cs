/*
 * Switches the game between the menu state and the puzzle state. SetUpStateMachine builds both
 * states, their shared setup objects and the loading-progress screen, then enters the menu. Each
 * Update runs the current state, and once that state reports ShouldChangeState, MakeStateChange
 * picks the next one from the menu's output or the puzzle's result. ChangeState deactivates the
 * old state and activates the new one between the loading-progress start and stop calls. ExitGame
 * becomes true when the menu asks to quit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using PuzzleSetupInfo;
using GUI2D;

namespace PuzzleWorld
{
    public class PuzzleGameStateMachine
    {
        private PuzzleWorldOptions options = null;
        private PuzzleGameSetupInfo gameSetupInfo = null;
        private PuzzleMenuSetupInfo menuSetupInfo = null;
        private PuzzleMenuState menuState = null;
        private PuzzleGameState gameState = null;
        private IGameState currentState = null;
        private PuzzleWorldMenu.LoadingProgress loadingProgress = null;
        private bool exitGame = false;

        #region Properties
        
        public PuzzleMenuState MenuState
        {
            get { return this.menuState; }
        }

        public PuzzleGameSetupInfo GameSetupInfo
        {
            get { return this.gameSetupInfo; }
        }

        public PuzzleMenuSetupInfo MenuSetupInfo
        {
            get { return this.menuSetupInfo; }
        }

        public PuzzleGameState GameState
        {
            get { return this.gameState; }
        }

        public PuzzleWorldOptions Options
        {
            get { return this.options; }
        }

        public PuzzleWorldMenu.LoadingProgress LoadingProgress
        {
            get { return this.loadingProgress; }
        }

        public IGameState CurrentState
        {
            get { return this.currentState; }
        }

        public bool ExitGame
        {
            get { return this.exitGame; }
        }

        #endregion

        #region Constructor

        public PuzzleGameStateMachine()
        {
        }

        #endregion

        #region PuzzleGameStateMachine Members

        /// <summary>
        /// Must be called once before Update or Render, since both use CurrentState, which stays
        /// null until the ChangeState call at the end.
        /// </summary>
        public void SetUpStateMachine(Game game, InputManager inputManager,
            SpriteBatch spriteBatch, PuzzleWorldOptions options, Size screenSize,
            IProfileManager profileManager)
        {
            this.options = options;

            // Create the menu and game states
            this.menuState = new PuzzleMenuState(options, profileManager);
            this.gameState = new PuzzleGameState();
            
            // Create setup structures for the menu and game states
            this.gameSetupInfo = new PuzzleGameSetupInfo();
            // gameSetupInfo carries the game, input manager, sprite batch, screen size, options
            // and profile manager that every puzzle screen is built with.
            this.menuSetupInfo = new PuzzleMenuSetupInfo(game.Content, game.GraphicsDevice, spriteBatch, inputManager, screenSize, profileManager);

            // Set up the game setup info
            this.gameSetupInfo.Game = game;
            this.gameSetupInfo.InputManager = inputManager;
            this.gameSetupInfo.SpriteBatch = spriteBatch;
            this.gameSetupInfo.ScreenSize = screenSize;
            this.gameSetupInfo.Options = options;
            this.gameSetupInfo.ProfileManager = profileManager;

            // Create the menu state
            this.menuState = new PuzzleMenuState(options,profileManager);

            menuState.CreateMenuState(menuSetupInfo, gameSetupInfo);

            this.gameState = new PuzzleGameState();
            // Builds the game state's screens now so they exist before the first puzzle;
            // MakeStateChange calls SetUpStateInfo again with the menu's setup info before each
            // game.
            this.gameState.SetUpStateInfo(gameSetupInfo);

            // Set the next screen to be the ultimate root menu screen
            this.menuSetupInfo.NextScreen = PuzzleMenuScreenType.StartScreen;

            this.loadingProgress = new
                PuzzleWorldMenu.LoadingProgress(
                game.Content,
                game.GraphicsDevice,
                spriteBatch,
                inputManager,
                new Rectangle(0, 0, screenSize.Width, screenSize.Height));

            // Setup the initial game state
            this.menuState.SetupMenuState(this.menuSetupInfo, gameSetupInfo);

            // Set the current state
            ChangeState(this.menuState);
        }


        public void Update(float elapsedTimeInSecs)
        {
            this.currentState.Update(elapsedTimeInSecs);

            // See if a state change is needed
            if (this.currentState.ShouldChangeState)
            {
                // The switch happens inside the same Update, so Render this frame already draws
                // the new state.
                MakeStateChange();
            }
        }

        public void Render(float elapsedTimeInSecs)
        {
            this.currentState.Render(elapsedTimeInSecs);
        }


        #region Options methods

        /// <summary>
        /// Acts only while a puzzle is running: it points the menu at the start screen and switches
        /// states, which deactivates the game state without changing the puzzle result.
        /// </summary>
        public void ForceGoToStart()
        {
            if (this.currentState == this.gameState)
            {
                this.menuState.SetupInfo.NextScreen = PuzzleMenuScreenType.StartScreen;
                this.menuState.SetupMenuState(this.menuState.SetupInfo, this.menuState.PuzzleGameSetupInfo);
                ChangeState(this.menuState);
            }
        }

        #endregion

        #endregion

        #region Helper methods

        /// <summary>
        /// Picks the next state from the one that just finished. Example: a finished world-tour
        /// puzzle sends the menu to StoryModePuzzleGame and any other puzzle to SinglePuzzleGame. A
        /// menu output of Exit sets ExitGame and passes null, so ChangeState deactivates the menu
        /// and leaves no current state.
        /// </summary>
        private void MakeStateChange()
        {
            IGameState newState = null;

            // First, determine the current state and its output
            if (this.currentState == this.menuState)
            {
                switch (this.menuState.Output)
                {
                    case(EPuzzleMenuStateOutput.PuzzleGame):
                        {
                            // Set up the game state
                            this.gameState.SetUpStateInfo(menuState.PuzzleGameSetupInfo);
                            newState = this.gameState;

                            break;
                        }
                    case (EPuzzleMenuStateOutput.Exit):
                        {
                            // Set the state to null to exit
                            newState = null;
                            this.exitGame = true;

                            break;
                        }
                    default: { break;}
                }
            }
            else if (this.currentState == this.gameState)
            {
                // Go back to menu
                if (!this.gameState.PuzzleResult.IsWorldTourPuzzle)
                {
                    menuState.SetupInfo.NextScreen = PuzzleMenuScreenType.SinglePuzzleGame;
                }
                else
                {
                    menuState.SetupInfo.NextScreen = PuzzleMenuScreenType.StoryModePuzzleGame;
                }

                menuState.SetupMenuState(menuState.SetupInfo, menuState.PuzzleGameSetupInfo);
                newState = this.menuState;
            }

            // Change state to the new one
            ChangeState(newState);
        }

        /// <summary>
        /// Wraps every switch in the loading-progress screen. Only the first call, made from
        /// SetUpStateMachine while CurrentState is still null, passes false to StartLoading; every
        /// later call passes true. Deactivation runs before activation, and CurrentState changes
        /// only after both.
        /// </summary>
        private void ChangeState(IGameState nextState)
        {
            bool alreadyLoadedResources = true;

            // Check whether resources were already loaded
            if (this.currentState == null)
            {
                alreadyLoadedResources = false;
            }
                
            this.loadingProgress.StartLoading(alreadyLoadedResources);

            // Deactivate current state
            if (this.currentState != null)
            {
                this.currentState.Deactivate(this.loadingProgress);
            }

            // Activate new state
            if (nextState != null)
            {
                nextState.Activate(this.loadingProgress);
            }

            this.currentState = nextState;

            this.loadingProgress.StopLoading();
        }

        #endregion
    }
}
