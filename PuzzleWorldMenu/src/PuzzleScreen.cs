/*
 * Draws menu backgrounds strewn with 75 loose puzzle pieces that reuse 50 piece images.
 * LoadResources loads the images and places every piece once on a random elliptical ring around
 * the window centre, so the layout stays fixed for the screen's life. RenderBackground then draws
 * the background image and the pieces each frame. Activate hands focus to the first control
 * reachable by gamepad.
 */
#pragma warning disable 1591 // disable XML comment warnings

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GUI2D;

namespace PuzzleWorldMenu
{
    public class PuzzleScreen : Screen
    {
        public const int NumLoosePieceImages = 50;
        protected const int NumLoosePieces = 75;

        private Texture2D[] loosePieceImages = new Texture2D[NumLoosePieceImages];
        private PuzzleScreenLoosePieceDesc[] loosePieces = new PuzzleScreenLoosePieceDesc[NumLoosePieces];
        protected PuzzleScreenLoosePieceDesc[] LoosePieces { get { return loosePieces; } }

        protected float minRadiusX = 500.0f;
        protected float maxRadiusX = 750.0f;
        protected float minRadiusY = 350.0f;
        protected float maxRadiusY = 500.0f;

        public PuzzleScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle rect, string name) :
			base(content, graphics, spriteBatch, inputManager, rect, name)
        {
        }

        public override void LoadResources()
        {
            base.LoadResources();

            // Load all loose piece images
            string basePiece = "Backgrounds/piece";
            for (int i = 1; i <= NumLoosePieceImages; ++i)
            {
                // Builds a two-digit suffix, e.g. i = 7 gives "piece07" and i = 50 gives
                // "piece50"; this padding holds for i up to 99.
                int quotient = i / 10;
                int remainder = i % 10;
                string piecePath = basePiece + quotient.ToString() + remainder.ToString();
                loosePieceImages[i - 1] = ContentManager.Load<Texture2D>(piecePath);
            }

            // Randomize the positions of the pieces
            Random rand = new Random();

            for (int i = 0; i < NumLoosePieces; ++i)
            {
                loosePieces[i] = new PuzzleScreenLoosePieceDesc();
                // Pieces 50 to 74 wrap round and reuse images 0 to 24.
                loosePieces[i].pieceIndex = i % NumLoosePieceImages;
                loosePieces[i].orientation = (float)rand.NextDouble() * MathHelper.TwoPi;

                bool insideWindow = false;

                while (!insideWindow)
                {
                    // One scale drives both radii so the point lies between the inner and outer
                    // ellipse, e.g. scale 0.5 gives radiusX 625 and radiusY 425.
                    float scale = (float)rand.NextDouble();

                    float radiusX = scale * (maxRadiusX - minRadiusX) + minRadiusX;
                    float radiusY = scale * (maxRadiusY - minRadiusY) + minRadiusY;

                    float angle = (float)rand.NextDouble() * MathHelper.TwoPi;

                    float x = WindowRect.Width * 0.5f + radiusX * (float)Math.Cos(angle);
                    float y = WindowRect.Height * 0.5f + radiusY * (float)Math.Sin(angle);

                    Texture2D texture = loosePieceImages[loosePieces[i].pieceIndex];

                    // The piece is drawn centred on (x, y), so a centre within half a texture
                    // beyond each window edge keeps part of the unrotated piece visible; otherwise
                    // a new position is drawn.
                    insideWindow = (x > -texture.Width * 0.5f) && 
                        (x < (WindowRect.Width + texture.Width * 0.5f)) && 
                        (y > -texture.Height * 0.5f) && 
                        (y < (WindowRect.Height + texture.Height * 0.5f));

                    // Written on every attempt; only the value from the accepted attempt remains.
                    loosePieces[i].x = (int)x;
                    loosePieces[i].y = (int)y;
                }
            }
        }

        protected override void RenderBackground(float elapsedInSecs)
        {
            if (BackgroundImage != null)
                SpriteBatch.Draw(BackgroundImage, WindowRect, BackgroundImageColorMask);

            foreach (PuzzleScreenLoosePieceDesc loosePiece in loosePieces)
            {
                Texture2D loosePieceImage = loosePieceImages[loosePiece.pieceIndex];

                // Using the texture centre as origin makes (x, y) the piece's centre and spins it
                // about that point by its orientation.
                SpriteBatch.Draw(loosePieceImage, 
                    new Rectangle(loosePiece.x, loosePiece.y, loosePieceImage.Width, loosePieceImage.Height), 
                    null, 
					Color.White, 
                    loosePiece.orientation, 
                    new Vector2(loosePieceImage.Width / 2, loosePieceImage.Height / 2),
					SpriteEffects.None, 
                    1.0f);
            }
        }

        public override void Activate()
        {
            base.Activate();
            FocusDefaultButton();
        }

        /// <summary>
        /// Focuses the first control flagged for gamepad iteration and takes focus from every other
        /// focused control, e.g. with a label, button A and a focused button B, A gains focus and B
        /// loses it.
        /// </summary>
        public void FocusDefaultButton()
        {
            bool gamePadInput = false;

            for (int i = 0; i < Controls.Count; ++i)
            {
                if ((Controls[i].IterateOverItWithTheGamePad) && (!gamePadInput))
                {
                    gamePadInput = true;
                    Controls[i].GainFocus();
                }
                else if (Controls[i].Focus)
                {
                    Controls[i].LoseFocus();
                }
            }
        }
    }
}

#pragma warning restore 1591 // re-enable XML comment warnings
