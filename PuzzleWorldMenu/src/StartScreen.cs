#region File Description
//-----------------------------------------------------------------------------
// StartScreen.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using GUI2D;

using PuzzleSetupInfo;

#endregion

namespace PuzzleWorldMenu
{
    /// <summary>
    /// Title screen that waits for any of the four gamepads to press and release A or Start. It
    /// then makes that pad's player the active one in the profile manager and requests the main
    /// menu. The press prompt flashes every second.
    /// </summary>
    public class StartScreen : PuzzleScreen
    {
        Label titleLabel;
        Label pressAToStartLabel;

        /// <summary>
        /// One press flag per gamepad, indexes 0 to 3 matching PlayerIndex One to Four.
        /// </summary>
        bool[] aButtonsPressed = new bool[4];
        bool[] startButtonsPressed = new bool[4];

        /// <summary>
        /// Cast in the constructor, so the supplied IProfileManager must be an XboxProfileManager.
        /// </summary>
        XboxProfileManager profileManager;

        float flashingTimer = 0.0f;

        public StartScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle rect, IProfileManager profileManager)
            : base(content, graphics, spriteBatch, inputManager, rect, "Start Screen")
        {
            this.profileManager = (XboxProfileManager)profileManager;

            Label titleLabel = new Label(this, "Common/Title", new Vector2(0.5f, 0.3f), GUILocation.TopCenter);
            AddControl(titleLabel);

            pressAToStartLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/Press_A_to_Start", new Vector2(0.5f, 0.7f), GUILocation.TopCenter);
            AddControl(pressAToStartLabel);
        }
        public override void LoadResources()
        {
            BackgroundImage = ContentManager.Load<Texture2D>("Backgrounds/MenusBackground1280");
            base.LoadResources();
        }

        public override void Activate()
        {
            // Clears press flags left from the last visit, so a release counts only after a press
            // has been seen on this screen.
            ResetButtonStates();

            base.Activate();
        }
        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);

            // A press is recorded first and the action fires on its release, so a full press and
            // release is needed; disconnected pads are skipped. If several pads release in the
            // same frame, the lowest-numbered one wins, because SetActivePlayerIndex clears every
            // flag before the later pads are checked.
            for (int idx = 0; idx < 4; idx++)
            {
                PlayerIndex pIndex = GetPlayerIndexFromInt(idx);
                GamePadState gamePadState = GamePad.GetState(pIndex);
                if (gamePadState.IsConnected)
                {
                    if (!aButtonsPressed[idx])
                    {
                        if (gamePadState.Buttons.A == ButtonState.Pressed)
                        {
                            aButtonsPressed[idx] = true;
                        }
                    }
                    if (!startButtonsPressed[idx])
                    {
                        if (gamePadState.Buttons.Start == ButtonState.Pressed)
                        {
                            startButtonsPressed[idx] = true;
                        }
                    }

                    if ((aButtonsPressed[idx] && gamePadState.Buttons.A == ButtonState.Released) ||
                        (startButtonsPressed[idx] && gamePadState.Buttons.Start == ButtonState.Released))
                    {
                        // We found the controller to use.
                        SetActivePlayerIndex(pIndex);
                    }
                }
            }
            // Keeps the timer at most 1 second by subtracting whole seconds. The prompt shows for
            // the first half of each second: 1.3 s becomes 0.3 and is visible, 0.7 is hidden.
            flashingTimer += elapsedInSecs;
            while (flashingTimer > 1.0f)
            {
                flashingTimer -= 1.0f;
            }
            pressAToStartLabel.Visible = (flashingTimer <= 0.5f);
        }

        private void ResetButtonStates()
        {
            for (int idx = 0; idx < 4; idx++)
            {
                aButtonsPressed[idx] = false;
                startButtonsPressed[idx] = false;
            }
        }

        /// <summary>
        /// Clears the flags after choosing so the same release is not handled again on this screen.
        /// </summary>
        private void SetActivePlayerIndex(PlayerIndex playerIndex)
        {
            profileManager.SetActivePlayerIndex(playerIndex);
            ExitValue = (int)PuzzleMenuScreenType.MainMenu;
            ResetButtonStates();
        }

        /// <summary>
        /// Values outside 0 to 3 fall back to player one.
        /// </summary>
        private PlayerIndex GetPlayerIndexFromInt(int playerIndexAsInt)
        {
            switch (playerIndexAsInt)
            {
                case 0: return PlayerIndex.One;
                case 1: return PlayerIndex.Two;
                case 2: return PlayerIndex.Three;
                case 3: return PlayerIndex.Four;
                default: return PlayerIndex.One;
            }
        }
    }
}
