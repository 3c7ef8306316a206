/*
 * Collects everything a puzzle session starts with: the drawing services, options and profile
 * manager, the chosen image and mode flags, and the player's size, time and helper choices. Size
 * and time difficulty are stored as enums and turned into grid divisions and a starting time
 * through lookup tables. IsValid tells whether the required services and image are set.
 * ResetGameInfo clears the per-game choices before a new game is configured, and
 * SetTutorialSetupInfo builds the fixed tutorial setup on top of that reset.
 */
using System;
using System.Xml.Serialization;
using GUI2D;
using Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleSetupInfo
{
    public class PuzzleGameSetupInfo
    {
        private Game game;
        private InputManager inputManager;
        private SpriteBatch spriteBatch;
        private PuzzleWorldOptions options;
        private IProfileManager profileManager;

        private bool isWorldTourPuzzle;

        private Nation nation;
        private string puzzleName;
        private bool isTutorial;
        private bool isOnlineGame;
        private bool isServer;
        private string serverName;
        private string clientPlayerName;
        private string serverPlayerName;

        private Size screenSize = Size.Empty;
        private int randSeed = 69;
        private PuzzlePiecesSize puzzleSize = PuzzlePiecesSize.Medium;
        private PuzzleTimeDifficulty timeDifficulty = PuzzleTimeDifficulty.Normal;

        /// <summary>
        /// These tables are indexed by the numeric value of PuzzlePiecesSize and
        /// PuzzleTimeDifficulty, so those enums may only use values 0 to 4. Value 0 gives a 6 x 4
        /// grid of 24 pieces and an InitialTime of 300.
        /// </summary>
        private int[] numDivsXPerSize = { 6, 8, 9, 12, 15 };
        private int[] numDivsYPerSize = { 4, 6, 8, 10, 12 };
        private int[] timePerTimeDifficulty = { 300, 240, 180, 120, 90 };

        private bool rotationHelperEnabled = true;
        private bool imageHelperEnabled = true;
        private bool positionHelperEnabled = true;

        private string imagePath;

        public Game Game
        {
            get { return game; }
            set { game = value; }
        }

        public InputManager InputManager
        {
            get { return inputManager; }
            set { inputManager = value; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
            set { spriteBatch = value; }
        }

        public int RandSeed
        {
            get { return randSeed; }
            set { randSeed = value; }
        }

        public PuzzleWorldOptions Options
        {
            get { return options; }
            set { options =  value; }
        }

        public IProfileManager ProfileManager
        {
            get { return profileManager; }
            set { profileManager = value; }
        }

        /// <summary>
        /// Forwards to the profile manager; reading it before ProfileManager is set throws a
        /// NullReferenceException.
        /// </summary>
        public PlayerProfile ActiveProfile
        {
            get { return profileManager.ActiveProfile; }
        }
        public Size ScreenSize
        {
            get {   return screenSize; }
            set {   screenSize = value; }
        }

        public bool IsWorldTourPuzzle
        {
            get { return isWorldTourPuzzle; }
            set { isWorldTourPuzzle = value; }
        }

        public bool IsTutorial
        {
            get { return isTutorial; }
            set { isTutorial = value; }
        }

        public Nation Nation
        {
            get { return nation; }
            set { nation = value; }
        }

        public string PuzzleName
        {
            get {   return puzzleName; }
            set {   puzzleName = value; }
        }

        public bool IsOnlineGame
        {
            get { return isOnlineGame; }
            set { isOnlineGame = value; }
        }

        public bool IsServer
        {
            get { return isServer; }
            set { isServer = value; }
        }

        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        public string ClientPlayerName
        {
            get { return clientPlayerName; }
            set { clientPlayerName = value; }
        }

        public string ServerPlayerName
        {
            get { return serverPlayerName; }
            set { serverPlayerName = value; }
        }

        public string ImagePath
        {
            get { return imagePath; }
            set  { imagePath = value; }
        }

        public PuzzlePiecesSize PuzzleSize
        {
            get { return puzzleSize; }
            set {   puzzleSize = value; }
        }

        public PuzzleTimeDifficulty TimeDifficulty
        {
            get { return timeDifficulty; }
            set { timeDifficulty = value; }
        }

        public int NumDivX
        {
            // Follows PuzzleSize at once, since it is looked up on each read rather than stored.
            get { return numDivsXPerSize[(int) puzzleSize]; }
        }

        public int NumDivY
        {
            get { return numDivsYPerSize[(int) puzzleSize]; }
        }

        public int InitialTime
        {
            get { return timePerTimeDifficulty[(int) timeDifficulty]; }
        }

        public bool RotationHelperEnabled
        {
            get { return rotationHelperEnabled; }
            set { rotationHelperEnabled = value; }
        }

        public bool ImageHelperEnabled
        {
            get { return imageHelperEnabled; }
            set { imageHelperEnabled = value; }
        }

        public bool PositionHelperEnabled
        {
            get { return positionHelperEnabled; }
            set { positionHelperEnabled = value; }
        }

        public PuzzleGameSetupInfo()
        {
        }

        /// <summary>
        /// Only the game, input manager, sprite batch, screen size and image path are tested;
        /// options, profile manager and puzzle name may still be unset when it returns true.
        /// </summary>
        public bool IsValid()
        {
            if (game == null ||
                inputManager == null || 
                spriteBatch == null || 
                screenSize == Size.Empty ||
                imagePath == null ||
                imagePath == "")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Nation, size, time difficulty, helper flags, server name and player names are kept, so
        /// the player's last choices carry into the next game. Only the mode flags, image and
        /// puzzle name are cleared, and a new non-negative seed is drawn.
        /// </summary>
        public void ResetGameInfo()
        {
            isOnlineGame = false;
            isWorldTourPuzzle = false;
            isTutorial = false;
            isServer = false;
            imagePath = null;
            puzzleName = null;
            randSeed = new Random().Next();
        }

        /// <summary>
        /// Reset runs first so no online, world tour or server flag survives, and seed 0 replaces
        /// the random seed so each tutorial run gets the same one. Tiny and VeryEasy overwrite the
        /// player's choices and stay set afterwards, since ResetGameInfo does not touch them.
        /// </summary>
        public void SetTutorialSetupInfo()
        {
            ResetGameInfo();
            isTutorial = true;
            puzzleName = "Tutorial";
            imagePath = "PuzzleImages/UserPuzzles/UserPuzzles/Flower";
            randSeed = 0;
            puzzleSize = PuzzlePiecesSize.Tiny;
            timeDifficulty = PuzzleTimeDifficulty.VeryEasy;
        }

    }
}
