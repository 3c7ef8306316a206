using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using GUI2D;
using PuzzleSetupInfo;
using PuzzleWorldMenu;

namespace PuzzleWorld
{
    //Feb-19-2011 When the user exits the menu screen but decides to go back to it, the new menu state class is used,
    //it retains the profile information so the state of the menu is prerves
    //Jun 16 2011 Changed the default transition time in activate and deactivate
    /// <summary>
    /// Dec-19-2009 Signal from game state when to change state to, needs to be set from outside by the game state machnine
    /// </summary>
    public enum EPuzzleMenuStateOutput
    {
        /// <summary>
        /// Invalid means no change is wanted; ShouldChangeState tests against it.
        /// </summary>
        Invalid = 0,
        PuzzleGame,
        Exit
    }

    //Dec-06-2009
    //Main menu state, runs most of the screens
    public class PuzzleMenuState : IGameState
    {
        EPuzzleMenuStateOutput output;

        //Dec-30-2009 this holds the information needed for the menu screen
        //Jan-28-2010 this holds required info for puzzle game screens, it stores info selected on menus done here
        PuzzleMenuSetupInfo setupInfo;
        PuzzleWorldOptions options;
        IProfileManager profileManager;

        //references to menu screens
        PuzzleWorldMenu.MainMenu mainMenu;
        PuzzleWorldMenu.SinglePuzzle singlePuzzleSelect;
        PuzzleWorldMenu.StoryMode storyModeScreen;
        PuzzleWorldMenu.OptionsScreen optionsScreen;
        PuzzleWorldMenu.OnlineSetup onlineSetupScreen;
        PuzzleWorldMenu.CreateOnlineGame createOnlineGameScreen;
        PuzzleWorldMenu.JoinOnlineGame joinOnlineGameScreen;
        PuzzleWorldMenu.StartScreen startScreen;

        GUI2D.Screen currentScreen;

        public virtual bool Active
        {
            get { return currentScreen != null; }
        }
        public virtual bool ShouldChangeState
        {
            get { return output != EPuzzleMenuStateOutput.Invalid; }
        }

        public EPuzzleMenuStateOutput Output
        {
            get { return output; }
        }

        public PuzzleGameSetupInfo PuzzleGameSetupInfo
        {
            get { return puzzleGameSetupInfo; }
            set { puzzleGameSetupInfo = value; }
        }
        public PuzzleMenuSetupInfo SetupInfo
        {
            get { return setupInfo; }
        }
        public PuzzleWorldOptions Options
        {
            get { return options; }
        }

        //Jan 13 2011
        PuzzleGameSetupInfo puzzleGameSetupInfo = new PuzzleGameSetupInfo();

        /// <summary>
        /// Builds no screens; CreateMenuState must run before Update, Render or Activate are
        /// called.
        /// </summary>
        public PuzzleMenuState(PuzzleWorldOptions options, IProfileManager profileManager)
        {
            this.options = options;
            this.profileManager = profileManager;
        }
        public PuzzleMenuState(PuzzleMenuSetupInfo setupInfo, PuzzleGameSetupInfo gameSetupInfo, PuzzleWorldOptions options, IProfileManager profileManager)
        {
            this.options = options;
            this.profileManager = profileManager;

            CreateMenuState(setupInfo, gameSetupInfo);
        }
        /// <summary>
        /// Creates and loads every menu screen at once so switching screens later needs no loading.
        /// </summary>
        public void CreateMenuState(PuzzleMenuSetupInfo setupInfo, PuzzleGameSetupInfo gameSetupInfo)
        {
            this.setupInfo = setupInfo;
            this.puzzleGameSetupInfo = gameSetupInfo;

            output = EPuzzleMenuStateOutput.Invalid;

            // All screens share one rectangle covering the whole screen from the origin.
            Rectangle screenRect = new Rectangle(0, 0, setupInfo.ScreenSize.Width, setupInfo.ScreenSize.Height);
            mainMenu = new PuzzleWorldMenu.MainMenu(setupInfo.ContentManager, setupInfo.GraphicsDevice, 
                setupInfo.SpriteBatch, setupInfo.InputManager, screenRect, profileManager);

            mainMenu.LoadResources();

            singlePuzzleSelect = new PuzzleWorldMenu.SinglePuzzle(setupInfo.ContentManager, setupInfo.GraphicsDevice, 
                setupInfo.SpriteBatch, setupInfo.InputManager, screenRect, gameSetupInfo);

            singlePuzzleSelect.LoadResources();

            storyModeScreen = new PuzzleWorldMenu.StoryMode(setupInfo.ContentManager, setupInfo.GraphicsDevice, 
                setupInfo.SpriteBatch, setupInfo.InputManager, screenRect, profileManager, gameSetupInfo);

            storyModeScreen.LoadResources();

            optionsScreen = new PuzzleWorldMenu.OptionsScreen(setupInfo.ContentManager, setupInfo.GraphicsDevice, 
                setupInfo.SpriteBatch, setupInfo.InputManager, screenRect, options, profileManager);

            optionsScreen.LoadResources();

            onlineSetupScreen = new PuzzleWorldMenu.OnlineSetup(setupInfo.ContentManager, setupInfo.GraphicsDevice, setupInfo.SpriteBatch, setupInfo.InputManager, screenRect); 
            onlineSetupScreen.LoadResources();
            createOnlineGameScreen = new CreateOnlineGame(setupInfo.ContentManager, setupInfo.GraphicsDevice, 
                setupInfo.SpriteBatch, setupInfo.InputManager, screenRect, gameSetupInfo);
            createOnlineGameScreen.LoadResources();

            joinOnlineGameScreen = new JoinOnlineGame(setupInfo.ContentManager, setupInfo.GraphicsDevice, 
                setupInfo.SpriteBatch, setupInfo.InputManager, screenRect, gameSetupInfo);
            joinOnlineGameScreen.LoadResources();

            startScreen = new StartScreen(setupInfo.ContentManager, setupInfo.GraphicsDevice, setupInfo.SpriteBatch, 
                setupInfo.InputManager, screenRect, profileManager);
            
            startScreen.LoadResources();           
        }
        /// <summary>
        /// Reuses the screens built earlier and only swaps the setup data; CreateMenuState must
        /// have run first or singlePuzzleSelect is null.
        /// </summary>
        public void SetupMenuState(PuzzleMenuSetupInfo setupInfo, PuzzleGameSetupInfo gameSetupInfo)
        {
            this.setupInfo = setupInfo;
            this.puzzleGameSetupInfo = gameSetupInfo;

            output = EPuzzleMenuStateOutput.Invalid;

            singlePuzzleSelect.PuzzleSetupInfo = gameSetupInfo;
        }

        //Dec-06-2009 check the exit info of the current screen and transition if needed
        public void Update(float timeElapsedInSecs)
        {
            // Requires an active screen; after a puzzle, exit or tutorial transition currentScreen
            // is null, so the owning state machine must stop calling Update.
            currentScreen.Update(timeElapsedInSecs);

            // A negative ExitValue means the screen is still running; zero or more is cast to a
            // screen type.
            if (currentScreen.ExitValue >= 0)
            {
                // Types not matched below are ignored and the current screen stays active.
                PuzzleMenuScreenType screenType = (PuzzleMenuScreenType)currentScreen.ExitValue;

                //Dec-19-2009 if exit, tell the game state machine to stop
                if (screenType == PuzzleMenuScreenType.ExitGame)
                {
                    ChangeScreen(null);
                    output = EPuzzleMenuStateOutput.Exit;
                    return;
                }
                //Dec-19-2009 if play, transition to puzzle screen
                else if (screenType == PuzzleMenuScreenType.PlaySinglePuzzleGame)
                {
                    ChangeScreen(null);
                    output = EPuzzleMenuStateOutput.PuzzleGame;
                    return;
                }
                //Dec-19-2009 goto narration of a story part
                else if (screenType == PuzzleMenuScreenType.PlayStoryModePuzzleGame)
                {
                    ChangeScreen(null);
                    output = EPuzzleMenuStateOutput.PuzzleGame;
                    return;
                }
                //Jan 26 2010 if start tutorial
                else if (screenType == PuzzleMenuScreenType.PlayTutorialGame)
                {
                    ChangeScreen(null);

                    // Tutorial overwrites the game setup before the puzzle state reads it.
                    puzzleGameSetupInfo.SetTutorialSetupInfo();

                    output = EPuzzleMenuStateOutput.PuzzleGame;
                    return;
                }
                //Dec-19-2009 if mode selected, transition to mode selection screen
                else if (screenType == PuzzleMenuScreenType.MainMenu)
                {
                    ChangeScreen(mainMenu);
                }                
                //Jan 28 2010 if options screen
                else if (screenType == PuzzleMenuScreenType.Options)
                {
                    ChangeScreen(optionsScreen);
                }
                //Jan 29 2010 if go to Single Puzzle Menu
                else if (screenType == PuzzleMenuScreenType.SinglePuzzleGame)
                {
                    ChangeScreen(singlePuzzleSelect);
                }
                //if go to story mode menu
                else if (screenType == PuzzleMenuScreenType.StoryModePuzzleGame)
                {
                    ChangeScreen(storyModeScreen);
                }
                //if an online screen type
                else if (screenType == PuzzleMenuScreenType.OnlineSetup)
                {
                    ChangeScreen(onlineSetupScreen);
                }
                else if (screenType == PuzzleMenuScreenType.CreateOnlineGame)
                {
                    ChangeScreen(createOnlineGameScreen);
                }
                else if (screenType == PuzzleMenuScreenType.JoinOnlineGame)
                {
                    ChangeScreen(joinOnlineGameScreen);
                }
                else if(screenType == PuzzleMenuScreenType.StartScreen)
                {
                    ChangeScreen(startScreen);
                }
            }
        }
        //Dec-06-2009 render the currently active screen
        public void Render(float timeElapsedInSecs)
        {
            currentScreen.Render(timeElapsedInSecs);
        }

        //Dec-06-2009 activate the correct screen
        public void Activate(LoadingProgress loadingProgress)
        {
            // Clears any leftover output so the state machine does not change state straight after
            // activation.
            output = EPuzzleMenuStateOutput.Invalid;

            // Types without a case keep whatever currentScreen already held; if that is null,
            // Activate below throws.
            switch (setupInfo.NextScreen)
            {
                case PuzzleMenuScreenType.MainMenu:
                    currentScreen = mainMenu;
                    break;
                case PuzzleMenuScreenType.OnlineSetup:
                    currentScreen = onlineSetupScreen;
                    break;
                case PuzzleMenuScreenType.Options:
                    currentScreen = optionsScreen;
                    break;
                case PuzzleMenuScreenType.SinglePuzzleGame:
                    currentScreen = singlePuzzleSelect;
                    break;
                case PuzzleMenuScreenType.StoryModePuzzleGame:
                    currentScreen = storyModeScreen;
                    break;
                case PuzzleMenuScreenType.CreateOnlineGame:
                    currentScreen = createOnlineGameScreen;
                    break;
                case PuzzleMenuScreenType.JoinOnlineGame:
                    currentScreen = joinOnlineGameScreen;
                    break;
                case PuzzleMenuScreenType.StartScreen:
                    currentScreen = startScreen;
                    break;
                default:
                    break;
            }

            // Game info is reset on each menu entry so choices from the previous puzzle do not
            // carry over.
            puzzleGameSetupInfo.ResetGameInfo();

            currentScreen.Activate();
        }
        //Dec-06-2009 remove the screen
        public void Deactivate(LoadingProgress loadingProgress)
        {
            currentScreen = null;

            output = EPuzzleMenuStateOutput.Invalid;
        }

        //Dec-06-2009 Change the current screen being displayed from one to the next
        public void ChangeScreen(GUI2D.Screen newScreen)
        {
            // The old screen is deactivated before the new one activates, so both are never active
            // together.
            if (currentScreen != null)
            {
                currentScreen.Deactivate();
            }

            if (newScreen != null)
            {
                newScreen.Activate();
            }

            currentScreen = newScreen;
        }
    }
}
