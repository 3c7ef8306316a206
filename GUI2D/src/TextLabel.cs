#region File Description

/// <summary>
/// TextLabel.cs manages text fields
/// </summary>

#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
#endregion

namespace GUI2D
{
    #region File Description

    /// <summary>
    /// Text fields that cannot be selected and are only for constant info in a screen
    /// </summary>

    #endregion

    public class TextLabel : BasicControl
    {

        #region Properties

        /// <summary>
        /// Labels are skipped when the screen moves gamepad focus.
        /// </summary>
        public override bool IterateOverItWithTheGamePad
        {
            get { return false; }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        public SpriteFont SpriteFont { get { return spriteFont; } }
        public GUILocation Location { get { return location; } set { location = value; } }
        public Vector2 Pos { get { return pos; } }

        public Color Color { get { return color; } }
        public override bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }

        #endregion
        private String text;
        private String fontName;
        private SpriteFont spriteFont;
        private GUILocation location;
        private Color color;
        private Vector2 pos;

        public TextLabel(Screen screen, String fontName, String text, Color col, Vector2 pos) : base(screen)
        {
            this.text = text;
            this.fontName = fontName;
            this.pos = pos;
            this.color = col;
        }

        /// <summary>
        /// Without a location argument the field keeps the enum's default value.
        /// </summary>
        public TextLabel(Screen screen, String fontName, String text, Color col, Vector2 pos, GUILocation location) : base(screen)
        {
            this.text = text;
            this.fontName = fontName;
            this.pos = pos;
            this.color = col;
            this.location = location;
        }

        #region Methods of IControl
        /// <summary>
        /// Load the resources needed
        /// </summary>
        public override void LoadResources()
        {
            // The font loads here, not in the constructor, so Render must not run before
            // LoadResources or MeasureString gets a null font.
            spriteFont = screen.ContentManager.Load<SpriteFont>(fontName);
        }
        /// <summary>
        /// Activates the control
        /// </summary>
        public override void Activate()
        {
            active = true;
            RegisterCallbacks();
        }
        /// <summary>
        /// Deactivates the control
        /// </summary>
        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
        }
        /// <summary>
        /// Does control render
        /// </summary>
        /// <param name="elapsedInSecs"></param>
        public override void Render(float elapsedInSecs)
        {
            // A disabled label is not drawn at all rather than drawn dimmed.
            if (!enabled)
                return;

            int x = 0, y = 0;
            Vector2 textsize = spriteFont.MeasureString(text);
            // pos is a fraction of the window and the location says which point of the text sits
            // there. Center with a 100x20 text at pixel 640,360 draws from 590,350; TopRight draws
            // from 540,360 and TopCenter from 590,360. Any other location draws at 0,0.
            switch (location)
            {
                case (GUILocation.TopLeft):
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    break;
                case (GUILocation.Center):
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X) - (int)(0.5f * textsize.X);
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y) - (int)(0.5f * textsize.Y);
                    break;
                case (GUILocation.TopRight):
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X) - (int)textsize.X;
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    break;
                case (GUILocation.TopCenter):
                    x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X) - (int)(0.5f * textsize.X);
                    y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    break;
            }

            screen.SpriteBatch.DrawString(spriteFont, text, new Vector2(x, y), color);
        }
        /// <summary>
        /// Updates logic
        /// </summary>
        /// <param name="elapsedInSecs"></param>
        public override void Update(float elapsedInSecs)
        {

        }
        /// <summary>
        /// Gains the focus for the control
        /// </summary>
        public override void GainFocus()
        {
            focused = true;
        }
        /// <summary>
        /// Loses the focus for the control
        /// </summary>
        public override void LoseFocus()
        {
            focused = false;
        }
        /// <summary>
        /// Registers the control for callbacks
        /// </summary>
        public override void RegisterCallbacks()
        {
        }
        /// <summary>
        /// Unregister the control for callbacks
        /// </summary>
        public override void UnregisterCallbacks()
        {
        }
        #endregion
    }
}
