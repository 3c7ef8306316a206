/*
 * Title menu screen built on the puzzle-piece background: two centred labels, the title higher up
 * and the developers' credit lower down, plus a fixed background image. The image is assigned in
 * LoadResources before the base loading runs, which then loads and scatters the loose pieces.
 */
#pragma warning disable 1591 // disable XML comment warnings

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GUI2D;

namespace PuzzleWorldMenu
{
    public class TitleScreen : PuzzleScreen
    {
        public TitleScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle rect) :
            base(content, graphics, spriteBatch, inputManager, rect, "Title Screen")
        {
            Label txtTitle = new Label(this, "Common/Title", new Vector2(0.5f, 0.325f), GUILocation.Center);
            AddControl(txtTitle);

            Label txtDevelopers = new Label(this, "Common/Title_Developers", new Vector2(0.5f, 0.725f), GUILocation.Center);
            AddControl(txtDevelopers);
        }

        public override void LoadResources()
        {
            // RenderBackground draws this texture stretched to WindowRect before the pieces.
            BackgroundImage = ContentManager.Load<Texture2D>("Backgrounds/MenusBackground1280");

            base.LoadResources();
        }
    }
}

#pragma warning restore 1591 // re-enable XML comment warnings
