#region File Description
//-----------------------------------------------------------------------------
// PositionHelper.cs
//
// Puzzle Position Helper.
//-----------------------------------------------------------------------------
#endregion

using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
    /// <summary>
    /// Position hint. While it runs, the held piece gets a grey mask that brightens as the piece
    /// nears its solved spot, and it is white at the spot itself.
    /// </summary>
    public class PositionHelper : PuzzleHelper
    {
        /* Gets the duration of the helper. */
        public override float HelperDuration { get { return 17.5f; } }

        /* Constructor. */
        public PositionHelper(Puzzle puzzle)
            : base(puzzle)
        {
            // Load the texture.
            texture = puzzle.SetupInfo.Game.Content.Load<Texture2D>("Helpers/PositionHelper");
            backgroundText = puzzle.SetupInfo.Game.Content.Load<Texture2D>("Helpers/PositionHelperBackground");
            // This helper is at an offset from the top left corner.
            pos = new Vector2(90, 150);

            // Load the button textures.
            buttonTexture = puzzle.SetupInfo.Game.Content.Load<Texture2D>("XboxButtons/xboxControllerButtonY");

            // Set up the highlighted mask.
            highlightedMask = new Color((byte)255, (byte)255, (byte)128);

            // Set the total points to earn in the helper
            TotalSize = 35;
        }
        #region Callbacks

        /* Register Callbacks. */
        public override void RegisterCallbacks(bool register)
        {
            base.RegisterCallbacks(register);
            if (register)
            {
                puzzle.SetupInfo.InputManager.YGamePadButtonReleasedEvent += new GUI2D.OnGamePadEvent(OnYGamePadButtonReleased);
            }
            else
            {
                puzzle.SetupInfo.InputManager.YGamePadButtonReleasedEvent -= new GUI2D.OnGamePadEvent(OnYGamePadButtonReleased);
            }
        }
        #endregion

        /* Update the helper. */
        public override void Update(float elapsedInSecs)
        {
            // Update the time remaining.
            timeRemaining = timeRemaining - elapsedInSecs;
            // Clamp the time remaining to zero.
            if (timeRemaining < 0)
            {
                // The hint has expired. The value is set to -1 and the method returns at once, so
                // the mask keeps what this frame set before: Puzzle.Update resets it to white, and
                // only the rotation hint tints it.
                timeRemaining = -1;
                return;
            }
            // Calculate the moving piece mask.
            Color newMask = Color.White;
            if (timeRemaining >= 0 && puzzle.MovingPiece != null)
            {
                PuzzlePiece piece = puzzle.MovingPiece;
                // Calculate the distance from the moving piece pos to the moving piece in the puzzle.
                int dx = puzzle.PuzzlePos.X + (int)(puzzle.ImageScale.X * piece.ImagePos.X) - piece.CurrPos.X;
                int dy = puzzle.PuzzlePos.Y + (int)(puzzle.ImageScale.Y * piece.ImagePos.Y) - piece.CurrPos.Y;
                // The distance is sqrt(x^2 + y^2).
                int distMag = (int)Math.Sqrt(dx * dx + dy * dy);
                int invertedMag = Math.Max(255 - distMag, 0);
                byte colorComponent = (byte)invertedMag;
                newMask = new Color(colorComponent, colorComponent, colorComponent);
            }
            // Update the masked.
            puzzle.MovingPieceMask = newMask;
        }
        #region Callbacks

        /* Y Gamepad button pressed. */
        public void OnYGamePadButtonReleased(object sender, GUI2D.GamePadEventArgs args)
        {
            // Check conditions.
            if (puzzle.MovingPiece == null && args.leftShoulder && Points == TotalSize)
            {
                TriggerHelper();
            }
        }
        #endregion
    }
}
