/*
 * A puzzle helper that, once fully charged and triggered, sets puzzle.PuzzleMask to gray
 * 160,160,160 for 15 seconds and lowers the mask's alpha over the final 2.5 seconds. The base
 * PuzzleHelper supplies points, timing and triggering. This class loads its textures, hooks the
 * B-button release event and writes the mask each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GUI2D;

namespace PuzzleGame
{
    /* 
     ************************** ImagePuzzleHelper *******************************
     */
    public class ImageHelper : PuzzleHelper
    {
        // helper params
        public override float HelperDuration { get { return 15f; } }

        public ImageHelper(Puzzle puzzle) : base(puzzle)
        {
            this.texture = puzzle.SetupInfo.Game.Content.Load<Texture2D>("Helpers/LightingHelper");
            this.backgroundText = puzzle.SetupInfo.Game.Content.Load<Texture2D>("Helpers/LightingHelperBackground");
            this.pos = new Vector2(90,325);
            this.buttonTexture = puzzle.SetupInfo.Game.Content.Load<Texture2D>("XboxButtons/xboxControllerButtonB");
            this.highlightedMask = new Color(255,128,128);
            // 25 points must be collected before the helper can fire.
            this.TotalSize = 25;
        }

        /// <summary>
        /// Passing false detaches the handler; calls should come in register/unregister pairs so
        /// the handler is never attached twice.
        /// </summary>
        public override void RegisterCallbacks(bool register)
        {
            base.RegisterCallbacks(register);
                        
            if (register)
            {
                puzzle.SetupInfo.InputManager.BGamePadButtonReleasedEvent += OnBGamePadButtonReleased;
            }
            else
            {
                puzzle.SetupInfo.InputManager.BGamePadButtonReleasedEvent -= OnBGamePadButtonReleased;
            }
        }

        public override void Update(float elapsedInSecs)
        {
            timeRemaining -= elapsedInSecs;

            // Once expired, timeRemaining is pinned at -1 and the mask keeps its last value.
            if (timeRemaining < 0)
            {
                timeRemaining = -1;
                return;
            }

            Color newMask = new Color(160, 160, 160, 0);
            if (timeRemaining >= 0)
            {
                float k = 1;
                // Alpha ramps down in the last 2.5 seconds: with 1.25 seconds left k is 0.5, which
                // gives alpha (byte)127.5 = 127.
                if (timeRemaining < 2.5f)
                {
                    k = timeRemaining / 2.5f;
                }

                newMask = new Color(160, 160, 160, (byte)(255 * k));
            }

            puzzle.PuzzleMask = newMask;
        }

        // callbacks

        public void OnBGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            // Fires only when the event reports the left shoulder, no piece is being carried, and
            // the point bar is full.
            if (puzzle.MovingPiece == null && args.leftShoulder && this.Points == TotalSize)
            {
                TriggerHelper();
            }
        }
    }    
}
