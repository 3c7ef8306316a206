#region File Description
//-----------------------------------------------------------------------------
// WinPuzzleScreen.cs
//
// This screen is shown whenever the user puzzle the puzzle.
//-----------------------------------------------------------------------------
#endregion

using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using PuzzleSetupInfo;
using PuzzleWorldMenu;

namespace PuzzleGame
{
    /// <summary>
    /// Win screen that runs in three states: FadingToImage, then ShowingStats, then
    /// WaitingToGoBackToMenu. Input advances a state early once MinTimeInStateToSwitch seconds have
    /// passed in it; ShowingStats also advances by itself when every score has finished counting
    /// up.
    /// </summary>
    public class WinPuzzleScreen : InGameScreen
    {
        #region Constants
        /// <summary>
        /// Seconds for the fade; UpdateFade clamps its progress to 1 once this much time has passed
        /// in the state.
        /// </summary>
        public const float TotalFadeTime = 3.0f;
        /// <summary>
        /// Points per second added to the score being counted. At 60 frames per second each frame
        /// adds (int)(1000 * 0.0167) = 16 points; a frame shorter than 1 ms adds nothing.
        /// </summary>
        public const float PointProgressingFactor = 1000.0f;
        /// <summary>
        /// Shared by two rules: input is ignored for the first half second of each state, and the
        /// continue label blinks on for the first half of every second and off for the second half.
        /// </summary>
        public const float MinTimeInStateToSwitch = 0.5f;
        #endregion

        #region Fields
        private Puzzle puzzle;                                  // The puzzle to display the win screen for.
        private Texture2D screenBackgroundImage;                // The background image to use on the win screen.
        private PuzzleStats puzzleStats;                        // The stats for the puzzle, reported when done.
        private GUI2D.TextLabel timeLeftScoreLabel;             // The label that shows the time left.
        private GUI2D.TextLabel initTimeScoreLabel;             // The label that shows the initial time.
        private GUI2D.TextLabel numPiecesScoreLabel;            // The label that shows the number of pieces.
        private GUI2D.TextLabel totalScoreLabel;                // The label that shows the final score.
        private GUI2D.TextLabel pressAnyKeyToContinueLabel;     // The label that says to press any key to continue.
        private HangingPictureControl hangingPicture;           // The picture hanging from the top right.
        private int timeLeftScore;                              // The time left score.
        private int initTimeScore;                              // The initial time score.
        private int numPiecesScore;                             // The number of pieces score.
        private int totalScore;                                 // The total score.
        private WinPuzzleScreenStates state;                    // The state of the screen.
        private float timeInState;                              // The amount of time passed since the last state change. (For transition purposes).
        // Save the original puzzle mask for transitioning puroses.
        private Color origPuzzleMask;
        // Save the original pieces mask to transition to.
        private Color origPiecesMask;
        // Quit win screen event.
        public event OnInGameEvent QuitWinScreenEvent;
        #endregion

        #region Properties
        /* Gets or sets the puzzle. */
        public Puzzle Puzzle
        {
            get { return puzzle; }
            set { puzzle = value; }
        }

        /* Gets the background image. */
        public Texture2D Background
        {
            get { return screenBackgroundImage; }
        }

        /* Gets or sets the puzzle stats. */
        public PuzzleStats PuzzleStats
        {
            get { return puzzleStats; }
            set { puzzleStats = value; }
        }

        /* Gets the display state. */
        public WinPuzzleScreenStates State
        {
            get { return state; }
        }

        /* Gets the time in this state. */
        public float TimeInState
        {
            get { return timeInState; }
        }
        #endregion

        #region Constructors and Initialization
        /* Constructor. */
        public WinPuzzleScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, GUI2D.InputManager inputManager, Rectangle rect)
            : base(content, graphics, spriteBatch, inputManager, rect, "Puzzle Finished")
        {
            // Load the win screen background.
            screenBackgroundImage = content.Load<Texture2D>("Windows/WinSequenceBackground1280");

            // Create the labels.
            Vector2 winLabelPos = new Vector2(0.21f, 0.175f);   // Congrats pos.
            Vector2 timeLeftPos = new Vector2(0.235f, 0.25f);   // Time left pos.
            Vector2 initTimePos = new Vector2(0.235f, 0.325f);  // Init time pos.
            Vector2 numPiecesPos = new Vector2(0.235f, 0.40f);  // num pieces pos.
            Vector2 totalScorePos = new Vector2(0.235f, 0.50f); // total score pos.
            Vector2 valueOffsetPos = new Vector2(0.525f, 0.0f); // Value Offset.
            Vector2 pinPos = new Vector2(0.175f, 0.58f);            // Hanging picture pos.
            // Create the win label.
            GUI2D.TextLabel winLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "You finished the puzzle in time!", Color.Black, winLabelPos);
            AddControl(winLabel);
            if (LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish)
                winLabel.Text = "Terminaste el puzzle a tiempo!";
            // Create the time left score label.
            GUI2D.TextLabel timeLeftLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "Time Left Score:", Color.Black, timeLeftPos);
            AddControl(timeLeftLabel);
            if (LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish)
                timeLeftLabel.Text = "Tiempo restante:";
            // Create the init time score label.
            GUI2D.TextLabel initTimeLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "Initial Time Score:", Color.Black, initTimePos);
            AddControl(initTimeLabel);
            if (LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish)
                initTimeLabel.Text = "Tiempo inicial:";
            // Create the num pieces score label.
            GUI2D.TextLabel numPiecesLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "Number of Pieces:", Color.Black, numPiecesPos);
            AddControl(numPiecesLabel);
            if (LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish)
                numPiecesLabel.Text = "Numero de piezas:";
            // Create the total score label.
            GUI2D.TextLabel totalLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "Total:", Color.Black, totalScorePos);
            AddControl(totalLabel);
            if (LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish)
                totalLabel.Text = "Total:";

            // Create the score labels.
            timeLeftScoreLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "0", Color.Crimson, timeLeftPos + valueOffsetPos, GUI2D.GUILocation.TopLeft);
            AddControl(timeLeftScoreLabel);
            initTimeScoreLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "0", Color.Crimson, initTimePos + valueOffsetPos, GUI2D.GUILocation.TopLeft);
            AddControl(initTimeScoreLabel);
            numPiecesScoreLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "0", Color.Crimson, numPiecesPos + valueOffsetPos, GUI2D.GUILocation.TopLeft);
            AddControl(numPiecesScoreLabel);
            this.totalScoreLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "0", Color.Crimson, totalScorePos + valueOffsetPos, GUI2D.GUILocation.TopLeft);
            AddControl(this.totalScoreLabel);

            // Create the press any button to continue label.
            pressAnyKeyToContinueLabel = new GUI2D.TextLabel(this, "Fonts/ToonFont24", "Press Any Button To Continue", Color.Gray, new Vector2(0.5f, 0.95f), GUI2D.GUILocation.TopCenter);
            AddControl(pressAnyKeyToContinueLabel);
            if (LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish)
                pressAnyKeyToContinueLabel.Text = "Presiona Cualquier Boton Para Continuar";

            // Create the hanging picture.
            hangingPicture = new HangingPictureControl(this, "GameObjects/Pin_TopRight", pinPos, new GUI2D.Size(150, 120), 25.0f);
            AddControl(hangingPicture);

            // Create the ok button.
            bool spanish = LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish;
            GUI2D.Button okButton = new GUI2D.Button(this,
                new string[] {
                    (!spanish ? "Buttons/en/Ok_Normal" : "Buttons/es/Ok_Normal"),
                    (!spanish ? "Buttons/en/Ok_Focused" : "Buttons/es/Ok_Focused"),
                    (!spanish ? "Buttons/en/Ok_Pressed" : "Buttons/es/Ok_Pressed")},
                new Vector2(0.45f, 0.625f)
            );
            AddControl(okButton);
            okButton.ButtonPressedEvent += new GUI2D.OnButtonPressed(OnOk);
        }
        #endregion

        #region Methods
        /* Activate screen. */
        public override void Activate()
        {
            base.Activate();
            // Set the state and time in state.
            state = WinPuzzleScreenStates.FadingToImage;
            timeInState = 0.0f;

            // Reset scores.
            timeLeftScore = 0;
            initTimeScore = 0;
            numPiecesScore = 0;
            totalScore = 0;

            // Reset masked.
            this.origPuzzleMask = puzzle.PuzzleMask;
            this.origPiecesMask = puzzle.PuzzlePiecesMask;

            // Set the picture to hang.
            hangingPicture.Image = puzzle.ColorImage;
        }

        /* Deactivate screen (used to transition back to menu). */
        public override void Deactivate()
        {
            // Release the picture so the screen no longer holds the finished image after it
            // closes.
            hangingPicture.Image = null;
            base.Deactivate();
        }
        /* Register callbacks. */
        protected override void RegisterCallbacks()
        {
            base.RegisterCallbacks();
            // Register any mouse press callbacks.
            InputManager.LeftMouseButtonReleasedEvent += new GUI2D.OnMouseEvent(OnMouseButtonPressed);
            InputManager.RightMouseButtonReleasedEvent += new GUI2D.OnMouseEvent(OnMouseButtonPressed);
            // Register any key press callbacks.
            InputManager.KeyPressedEvent += new GUI2D.OnKeyEvent(OnKeyPressed);
            // Register any game pad press callbacks.
            InputManager.AGamePadButtonReleasedEvent += new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.BGamePadButtonReleasedEvent += new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.XGamePadButtonReleasedEvent += new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.YGamePadButtonReleasedEvent += new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.L3GamePadButtonReleasedEvent += new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.R3GamePadButtonReleasedEvent += new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.StartGamePadButtonReleasedEvent += new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
        }

        /* Unregister callbacks. */
        protected override void UnregisterCallbacks()
        {
            // Removing a freshly built delegate works because delegate equality compares target
            // and method, so it matches the one added in RegisterCallbacks.
            InputManager.LeftMouseButtonReleasedEvent -= new GUI2D.OnMouseEvent(OnMouseButtonPressed);
            InputManager.RightMouseButtonReleasedEvent -= new GUI2D.OnMouseEvent(OnMouseButtonPressed);
            InputManager.KeyPressedEvent -= new GUI2D.OnKeyEvent(OnKeyPressed);
            // Unregister any game pad press callbacks.
            InputManager.AGamePadButtonReleasedEvent -= new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.BGamePadButtonReleasedEvent -= new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.XGamePadButtonReleasedEvent -= new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.YGamePadButtonReleasedEvent -= new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.L3GamePadButtonReleasedEvent -= new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.R3GamePadButtonReleasedEvent -= new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            InputManager.StartGamePadButtonReleasedEvent -= new GUI2D.OnGamePadEvent(OnGamePadButtonReleased);
            base.UnregisterCallbacks();
        }
        /* Render screen. */
        public override void Render(float elapsedInSecs)
        {
            // While fading, the screen draws only the blinking label, which leaves the puzzle
            // behind it visible as it fades. The later states draw the full background and all
            // controls.
            switch (state)
            {
                case WinPuzzleScreenStates.FadingToImage:
                    // Render only the Press any button to Continue label.
                    RenderPressAnyKeyToContinueLabel(elapsedInSecs);
                    break;
                case WinPuzzleScreenStates.ShowingStats:
                    // Render the win screen.
                    RenderWinScreen(elapsedInSecs);
                    break;
                case WinPuzzleScreenStates.WaitingToGoBackToMenu:
                    // Render the win screen.
                    RenderWinScreen(elapsedInSecs);
                    break;
                default:
                    break;
            }
        }

        /* Update screen. */
        public override void Update(float elapsedInSecs)
        {
            // Handlers compare timeInState against MinTimeInStateToSwitch, so it has to advance
            // before the state logic runs.
            base.Update(elapsedInSecs);
            // Update time in state.
            timeInState += elapsedInSecs;

            // Update the screen based on the state.
            switch (state)
            {
                case WinPuzzleScreenStates.FadingToImage:
                    // Update the Fade.
                    UpdateFade();
                    // Update the Press to continue label.
                    UpdatePressAnyKeyToContinueLabel();
                    break;
                case WinPuzzleScreenStates.ShowingStats:
                    // Increase the scores.
                    IncreaseScore(elapsedInSecs);
                    break;
                case WinPuzzleScreenStates.WaitingToGoBackToMenu:
                    // Don't do anything.
                    break;
                default:
                    break;
            }
        }

        /* Update the fade state. */
        private void UpdateFade()
        {
            // Calculate how far along in the fade we are.
            float t = Math.Min(1.0f, timeInState / TotalFadeTime);

            // Update the masks of the puzzle.
            Color newPuzzlePiecesMask = new Color(origPiecesMask.R, origPiecesMask.G, origPiecesMask.B, (byte)((1.0f-t) * 255));
            // Piece alpha goes from 255 to 0 while the puzzle mask blends linearly toward white.
            // For example, 1.5 s into a 3 s fade gives t = 0.5, piece alpha 127, and a mask
            // halfway between the original and white.
            Color newPuzzleMask = new Color((1.0f-t)*origPuzzleMask.ToVector4() + t*Color.White.ToVector4());
            puzzle.PuzzlePiecesMask = newPuzzlePiecesMask;
            puzzle.PuzzleMask = newPuzzleMask;
        }

        /* Render the win screen. */
        private void RenderWinScreen(float elapsedInSecs)
        {
            // Begin spriete batch.
            SpriteBatch.Begin();
            // Render the backgorund image.
            SpriteBatch.Draw(screenBackgroundImage, WindowRect, Color.White);
            // Render the controls.
            foreach (GUI2D.IControl control in Controls)
                control.Render(elapsedInSecs);
            // End sprite batch.
            SpriteBatch.End();
        }

        /* Update the pres any button to continue label. */
        private void UpdatePressAnyKeyToContinueLabel()
        {
            // Calculate the number of seconds in state.
            float differenceSec = (float)Math.Floor(timeInState);
            // Calculate how far along we are within the second.
            float fraction = timeInState - differenceSec;
            // Turn the label on or off based on the fraction.
            if (fraction > MinTimeInStateToSwitch)
                pressAnyKeyToContinueLabel.Enabled = false;
            else
                pressAnyKeyToContinueLabel.Enabled = true;

        }

        /* Render the press any key to continue label if enabled. */
        private void RenderPressAnyKeyToContinueLabel(float elapsedInSecs)
        {
            // Begin spriet batch.
            SpriteBatch.Begin();
            // Render if enabled.
            if (pressAnyKeyToContinueLabel.Enabled)
                pressAnyKeyToContinueLabel.Render(elapsedInSecs);
            // End sprite batch.
            SpriteBatch.End();
        }

        /* Update the scores. */
        private void IncreaseScore(float elapsedInSecs)
        {
            // Calculate the actual scores.
            int actualTimeLeftScore;
            // The true scores are computed again every frame. The displayed values count up one
            // part at a time, in the order time left, initial time, number of pieces and total.
            // Each part is capped at its true value, and once all match the screen moves on to the
            // next state.
            int actualInitTimeScore;
            int actualNumPiecesScore;
            int actualTotalScore = puzzle.CalculateScore(out actualTimeLeftScore, out actualInitTimeScore, out actualNumPiecesScore);

            // Increment time left score if needed.
            if (timeLeftScore < actualTimeLeftScore)
                timeLeftScore = Math.Min(actualTimeLeftScore, timeLeftScore + (int)(PointProgressingFactor * elapsedInSecs));
            // Increment the init time score if needed.
            else if (initTimeScore < actualInitTimeScore)
                initTimeScore = Math.Min(actualInitTimeScore, initTimeScore + (int)(PointProgressingFactor * elapsedInSecs));
            // Increment the num pieces score if needed.
            else if (numPiecesScore < actualNumPiecesScore)
                numPiecesScore = Math.Min(actualNumPiecesScore, numPiecesScore + (int)(PointProgressingFactor * elapsedInSecs));
            // Increment the total score if needed.
            else if (totalScore < actualTotalScore)
                totalScore = Math.Min(actualTotalScore, totalScore + (int)(PointProgressingFactor * elapsedInSecs));
            else
                SwitchToNextState();

            // Update the labels.
            timeLeftScoreLabel.Text = timeLeftScore.ToString();
            initTimeScoreLabel.Text = initTimeScore.ToString();
            numPiecesScoreLabel.Text = numPiecesScore.ToString();
            totalScoreLabel.Text = totalScore.ToString();
        }

        /* Force all scores to be completed. */
        private void SetFinalScore()
        {
            // Calculate the actual total score.
            totalScore = puzzle.CalculateScore(out timeLeftScore, out initTimeScore, out numPiecesScore);
            // Update the labels.
            timeLeftScoreLabel.Text = timeLeftScore.ToString();
            initTimeScoreLabel.Text = initTimeScore.ToString();
            numPiecesScoreLabel.Text = numPiecesScore.ToString();
            totalScoreLabel.Text = totalScore.ToString();
        }


        /* Switch the state to the next one in the progression. */
        private void SwitchToNextState()
        {
            switch (state)
            {
                // The fade is forced to its end by running one UpdateFade with t = 1 before the
                // timer is reset. Skipping it early would otherwise leave the masks partly faded.
                case WinPuzzleScreenStates.FadingToImage:
                    // Transit to the showing stats state.
                    state = WinPuzzleScreenStates.ShowingStats;
                    // Set the time in state to the maximmum time fo rfading.
                    timeInState = TotalFadeTime;
                    // Update the fade.
                    UpdateFade();
                    // Turn off the press any key to continue label.
                    pressAnyKeyToContinueLabel.Enabled = false;
                    // Reset the timer.
                    timeInState = 0.0f;
                    break;
                // Skipping the count-up sets every score to its final value right away. This case
                // also runs when the count finishes on its own.
                case WinPuzzleScreenStates.ShowingStats:
                    // Transit to the waiting to go back to menu.
                    state = WinPuzzleScreenStates.WaitingToGoBackToMenu;
                    // Set final scores.
                    SetFinalScore();
                    // Reset the timer.
                    timeInState = 0.0f;
                    // Focus on to the focused button.
                    FocusDefaultButton();
                    break;
                case WinPuzzleScreenStates.WaitingToGoBackToMenu:
                    // Don't do anything.
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Callback Methods

        /* On Mouse Button pressed. */
        public void OnMouseButtonPressed(object sender, GUI2D.MouseEventArgs args)
        {
            // An input arriving within the first half second of a state is ignored, so a press
            // held over from the previous screen does not skip ahead.
            if (timeInState >= MinTimeInStateToSwitch)
                SwitchToNextState();
        }

        /* On Key pressed. */
        public void OnKeyPressed(object sender, GUI2D.KeyEventArgs args)
        {
            if (timeInState >= MinTimeInStateToSwitch)
                SwitchToNextState();
        }

        /* On Game Pad button released. */
        public void OnGamePadButtonReleased(object sender, GUI2D.GamePadEventArgs args)
        {
            if (timeInState >= MinTimeInStateToSwitch)
                SwitchToNextState();
        }

        /* OnOk. */
        public void OnOk(object sender, EventArgs args)
        {
            // Only the OK button closes the screen. Other input only moves between states.
            if (QuitWinScreenEvent != null)
                QuitWinScreenEvent(this, null);
        }
        #endregion
    }
}
