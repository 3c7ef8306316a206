/*
 * Shows an exception's full text on screen as a standalone XNA game until a player presses Back.
 * The constructor stores the exception and creates the graphics device manager. LoadContent
 * creates the sprite batch and loads the report font that Draw uses. Each frame Draw writes a
 * heading, the exception text and an exit hint at fixed pixel positions. Update polls every
 * player's gamepad and exits on Back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PuzzleWorld
{
    public class ErrorReportGame : Game
    {
        GraphicsDeviceManager graphics = null;
        SpriteBatch spriteBatch = null;
        SpriteFont spriteFont = null;
        Exception exception = null;

        public ErrorReportGame(Exception e)
        {
            this.exception = e;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteFont = Content.Load<SpriteFont>("Fonts/ErrorReportFont");

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            spriteFont = null;
            spriteBatch = null;
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Detect if back button was pressed
            for (int i = 0; i <= (int)PlayerIndex.Four; i++)
            {
                // Casting 0 through PlayerIndex.Four walks players One to Four, so Back on any
                // connected pad exits; pads that are not connected are skipped.
                PlayerIndex player = (PlayerIndex)i;
                GamePadState pad = GamePad.GetState(player);

                if (pad.IsConnected)   
                {
                    if (pad.Buttons.Back == ButtonState.Pressed)
                    {
                        Exit();
                    }
                }
            }

        }

        protected override void Draw(GameTime gameTime)
        {
            this.graphics.GraphicsDevice.Clear(Color.TransparentBlack);

            spriteBatch.Begin();

            spriteBatch.DrawString(spriteFont, "Error report",
                new Vector2(100, 70), Color.White);

            // ToString gives the exception type, message and stack trace; DrawString starts a new
            // line at each line break, so the text runs downward from y = 100.
            spriteBatch.DrawString(spriteFont, exception.ToString(),
                new Vector2(100, 100), Color.White);

            spriteBatch.DrawString(spriteFont, "Press back to exit",
                new Vector2(100, 500), Color.White);

            spriteBatch.End();
        }
    }
}
