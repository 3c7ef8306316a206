#region File Description
//-----------------------------------------------------------------------------
// LoadingScreen.cs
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
    /// Static screen shown while a puzzle loads. Its text can be replaced through LoadingLabelText.
    /// </summary>
    public class LoadingScreen : PuzzleScreen
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so LoadingLabelText always reads and
        /// writes this same control's text.
        /// </summary>
        TextLabel loadingLabel;
        /// <summary>
        /// A value set here replaces the language-based default from the constructor, and nothing
        /// in this screen restores that default later.
        /// </summary>
        public string LoadingLabelText
        {
            get { return loadingLabel.Text; }
            set { loadingLabel.Text = value; }
        }

        public LoadingScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle rect)
            : base(content, graphics, spriteBatch, inputManager, rect, "Loading Screen")
        {
            Label titleLabel = new Label(this, "Common/Title", new Vector2(0.5f, 0.3f), GUILocation.TopCenter);
            AddControl(titleLabel);

            // The English text is the starting value; the Spanish check below is the only place
            // that changes it.
            loadingLabel = new TextLabel(this, "Fonts/ToonFont24", "Loading puzzle...", Color.Black, new Vector2(0.3f, 0.65f));
            AddControl(loadingLabel);

            // Only Spanish gets its own text, so every other language keeps the English message.
            if (LanguageHelper.Language == Language.Spanish)
            {
                loadingLabel.Text = "Cargando el puzzle...";
            }
        }

        public override void LoadResources()
        {
            // Each screen loads the same shared menu background before the base class loads its
            // controls.
            BackgroundImage = ContentManager.Load<Texture2D>("Backgrounds/MenusBackground1280");
            base.LoadResources();
        }
    }
}
