/*
 * Shows the puzzle at rest with a blinking start prompt, waits for a mouse or gamepad button
 * release, then fades the puzzle out over fadeOutTime seconds and raises OnSubstateFinished. The
 * constructor subscribes the release handlers to the puzzle's input manager. The handlers flip
 * waitingForAKey, which Update and Render both read to choose between the waiting branch and the
 * fade branch. Update adds to screenMessageTime while waiting and to timeSinceKeyPress while
 * fading. UnloadResources unsubscribes the handlers and disposes the SpriteBatch this class
 * creates.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using PuzzleSetupInfo;
using PuzzleGame;
using GUI2D;
using PuzzleWorldMenu;

namespace PuzzleWorld
{
    /// <summary>
    /// Jun 28 2011 This is the first puzzle substate, it shows the initial part of the puzzle,
    /// and then the player presses any button to start
    /// </summary>
    public class PuzzleInitialSeqSubstate: IPuzzleGameSubstate
    {
        /// <summary>
        /// Update divides the seconds since the press by this to get the fade fraction, clamped to
        /// 1.
        /// </summary>
        public const float fadeOutTime = 2f;               

        private PuzzleGame.Puzzle puzzle;
        /// <summary>
        /// True until the first button release; gates both the fade in Update and the blinking
        /// prompt in Render.
        /// </summary>
        private bool waitingForAKey = true;
        private float timeSinceKeyPress = 0;
        /// <summary>
        /// Seconds spent waiting; Render uses its fractional part to blink the prompt.
        /// </summary>
        private float screenMessageTime = 0;

        private SpriteFont messageFont;
        /// <summary>
        /// Created in the constructor and owned here; UnloadResources disposes it.
        /// </summary>
        private SpriteBatch spriteBatch;

        public string StartMessage = @"Press any button to start";

        //events
        private event OnPuzzleGameSubstateFinished onSubstateFinished;

        public virtual EPuzzleGameSubstate Substate
        {
            get { return EPuzzleGameSubstate.InitialSequence; }
        }
        public bool WaitingForAKey
        {
            get { return waitingForAKey; }
        }
        public float TimeSinceKeyPress
        {
            get { return timeSinceKeyPress; }
        }
        public float ScreenMessageTime
        {
            get { return screenMessageTime; }
        }

        public PuzzleInitialSeqSubstate(PuzzleGame.Puzzle puzzle)
        {
            this.puzzle = puzzle;

            // Subscribes both release handlers to the mouse and gamepad button release events;
            // does nothing if the puzzle has no setup info or input manager.
            RegisterCallbacks(true);

            messageFont = puzzle.SetupInfo.Game.Content.Load<SpriteFont>("Fonts/ToonFont36");
            spriteBatch = new SpriteBatch(puzzle.SetupInfo.Game.GraphicsDevice);

            if (PuzzleSetupInfo.LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish)
            {
                // The public StartMessage is replaced here only for Spanish; any other language
                // keeps the English default.
                StartMessage = "Presiona cualquier boton para empezar";
            }
        }

        public event OnPuzzleGameSubstateFinished OnSubstateFinished
        {
            add { onSubstateFinished += value; }
            remove { onSubstateFinished -= value; }
        }
        public virtual void UnloadResources()
        {
            // Unsubscribes while puzzle is still set: RegisterCallbacks returns early on a null
            // puzzle, so clearing puzzle first would leave the handlers attached.
            RegisterCallbacks(false);
            puzzle = null;

            messageFont = null;
            spriteBatch.Dispose();
            spriteBatch = null;
        }
        public virtual void Update(float elapsedInSecs)
        {                     
            if (!waitingForAKey)
            {
                timeSinceKeyPress += elapsedInSecs;

                // Fade fraction clamped to 1; for example 1 s after the press t = 0.5, giving
                // scale = 127 and scaleA = 127.
                float t = timeSinceKeyPress / fadeOutTime;
                t = Math.Min(1, t);
                byte scale = (byte)(255.0f * t);
                byte scaleA = (byte)(255.0f * (1.0f - t));

                // Over the fade the pieces mask goes from black to white while the puzzle mask's
                // alpha drops from 255 to 0.
                puzzle.PuzzlePiecesMask = new Color(scale, scale, scale);
                puzzle.PuzzleMask = new Color(255, 255, 255, scaleA);

                // Strictly greater, so the finish event is raised on the first update after the
                // full fade, and only when a listener is attached.
                if (timeSinceKeyPress > fadeOutTime)
                {
                    if (onSubstateFinished != null)
                    {
                        RegisterCallbacks(false);

                        onSubstateFinished(this, null);
                    }
                }
            }
            else
            {
                //set the puzzle mask to white, that way the puzzle looks normal
                //the mask is for fading in and fading out
                puzzle.PuzzleMask = new Color(255, 255, 255);
                // Black pieces mask matches the fade's starting value at t = 0, so the fade begins
                // without a jump.
                puzzle.PuzzlePiecesMask = new Color(0, 0, 0);

                screenMessageTime += elapsedInSecs;
            }
        }
        public virtual void Render(float elapsedInSecs)
        {
            {
                // timeVarying is the fractional part of screenMessageTime, so the prompt is drawn
                // for the first half of every second: at 3.3 s it shows, at 3.7 s it does not.
                float timeMod = (float)Math.Floor(screenMessageTime);
                float timeVarying = screenMessageTime - timeMod;

                if (waitingForAKey && timeVarying <= 0.5f)
                {
                    //show the start message

                    //Draw in the HUD bar
                    spriteBatch.Begin();

                    Vector2 messageSize = messageFont.MeasureString(StartMessage);

                    //put it in the middle

                    float posx = puzzle.SetupInfo.ScreenSize.Width / 2 - messageSize.X / 2;
                    // Centred horizontally from the measured text width and placed at 85 percent
                    // of the screen height; a 720 pixel tall screen gives y = 612.
                    float posy = puzzle.SetupInfo.ScreenSize.Height * (0.85f);

                    spriteBatch.DrawString(messageFont, StartMessage,
                          new Microsoft.Xna.Framework.Vector2(posx, posy),
                          Color.DarkRed);

                    spriteBatch.End();
                }
            }
        }

        //Jun 25 2011 register and unregister callbacks
        void RegisterCallbacks(bool register)
        {
            // Also makes the call a no-op once UnloadResources has cleared puzzle.
            if (puzzle == null ||
                puzzle.SetupInfo == null ||
                puzzle.SetupInfo.InputManager == null)
            {
                return;
            }

            if (register)
            {
                puzzle.SetupInfo.InputManager.LeftMouseButtonReleasedEvent += OnMouseButtonRelease;
                puzzle.SetupInfo.InputManager.RightMouseButtonReleasedEvent += OnMouseButtonRelease;
                puzzle.SetupInfo.InputManager.AGamePadButtonReleasedEvent += OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.BGamePadButtonReleasedEvent += OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.XGamePadButtonReleasedEvent += OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.YGamePadButtonReleasedEvent += OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.L3GamePadButtonReleasedEvent += OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.R3GamePadButtonReleasedEvent += OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.StartGamePadButtonReleasedEvent += OnGamePadButtonRelease;
            }
            else
            {
                puzzle.SetupInfo.InputManager.LeftMouseButtonReleasedEvent -= OnMouseButtonRelease;
                puzzle.SetupInfo.InputManager.RightMouseButtonReleasedEvent -= OnMouseButtonRelease;
                puzzle.SetupInfo.InputManager.AGamePadButtonReleasedEvent -= OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.BGamePadButtonReleasedEvent -= OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.XGamePadButtonReleasedEvent -= OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.YGamePadButtonReleasedEvent -= OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.L3GamePadButtonReleasedEvent -= OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.R3GamePadButtonReleasedEvent -= OnGamePadButtonRelease;
                puzzle.SetupInfo.InputManager.StartGamePadButtonReleasedEvent -= OnGamePadButtonRelease;
            }
        }

        //Jun 28 2011
        public virtual void OnMouseButtonRelease(object sender, MouseEventArgs args)
        {
            // The first release starts the fade from zero; a second release during the fade
            // unsubscribes and raises the finish event at once, skipping the rest of the fade.
            if (waitingForAKey)
            {
                waitingForAKey = false;
                timeSinceKeyPress = 0.0f;
                return;
            }
            else
            {
                RegisterCallbacks(false);
                if (onSubstateFinished != null)
                {
                    onSubstateFinished(this, null);
                }
            }
        }
        //Jun 28 2011
        public void OnGamePadButtonRelease(object sender, GamePadEventArgs args)
        {
            // Same two-step behaviour as the mouse handler, for any of the subscribed gamepad
            // buttons.
            if (waitingForAKey)
            {
                waitingForAKey = false;
                timeSinceKeyPress = 0.0f;
                return;
            }
            else
            {
                RegisterCallbacks(false);
                if (onSubstateFinished != null)
                {
                    onSubstateFinished(this, null);
                }
            }
        }
    }
}
