/*
 * Draws one texture, loaded by name, at a point given as a fraction of the screen's window
 * rectangle, with location choosing which corner or center of the image sits on that point.
 * LoadResources must run before Render, because Render reads the texture's width and height.
 * Activate and Deactivate only set the active flag, since both callback methods are empty, so a
 * label never subscribes to input. GainFocus and LoseFocus only flip the focused flag, and Update
 * does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GUI2D
{
    /// <summary>
    /// Static image placed at a fraction of the screen window; it takes no input and is skipped by
    /// gamepad navigation.
    /// </summary>
    public class Label : BasicControl
    {
        /// <summary>
        /// Content asset name; it is read only in LoadResources.
        /// </summary>
        string imageName;

        /// <summary>
        /// Stays null until LoadResources runs; Render reads its size without a check.
        /// </summary>
        Texture2D texture;

        /// <summary>
        /// Holds fractions of the window; 0.5, 0.25 in an 800 by 600 window at the origin gives the
        /// point 400, 150.
        /// </summary>
        Vector2 pos;
        GUILocation location;

        public Texture2D Texture
        { 
            get { return texture; }   
        }

        public Vector2 Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        public GUILocation Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// Labels can never receive focus from the gamepad.
        /// </summary>
        public override bool IterateOverItWithTheGamePad
        {
            get { return false;  }
        }

        public Label(Screen screen, string imageName, Vector2 pos)
        : base(screen)
        {
            this.imageName = imageName;
            this.pos = pos;
        }

        /// <summary>
        /// The shorter constructor leaves location at the enum's default value.
        /// </summary>
        public Label(Screen screen, string imageName, Vector2 pos, GUILocation location)
        : base(screen)
        {
            this.imageName = imageName;
            this.pos = pos;
            this.location = location;

        }

        public override void LoadResources()
        {
            texture = screen.ContentManager.Load<Texture2D>(imageName);
        }

        public override void Activate()
        {
            active = true;
            // RegisterCallbacks has an empty body, so activation only sets the flag.
            RegisterCallbacks();
        }

        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
        }

        public override void Render(float elapsedInSecs)
        {
            // A hidden label draws nothing, and there is no other per-frame work.
            if (!visible)
                return;

            int x, y;

            // pos is a fraction of the window; location picks which point of the image sits there.
            switch (location)
            {
                case GUILocation.TopLeft:
                    {
                        x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    }
                    break;
                case GUILocation.Center:
                    {
                        // Integer division halves the texture size; a texture 101 pixels wide
                        // anchored at 400 starts at 400 - 50 = 350.
                        x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X)
                            - texture.Width / 2;
                        y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y)
                            - texture.Height / 2;
                    }
                    break;
                case GUILocation.TopRight:
                    {
                        // The right edge of the image lands on the anchor point.
                        x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X) - texture.Width;
                        y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    }
                    break;
                case GUILocation.TopCenter:
                    {
                        x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X) - texture.Width / 2;
                        y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    }
                    break;
                default:
                    // Unhandled locations draw at (-1, -1).
                    x = y = -1;
                    break;
            }

            // The rectangle uses the texture's own size, so the image is drawn unscaled whatever
            // the window size.
            Rectangle rect = new Rectangle(x, y, texture.Width, texture.Height);
            screen.SpriteBatch.Draw(texture, rect, Color.White);
        }

        public override void Update(float elapsedInSecs)
        {
        }

        public override void GainFocus()
        {
            focused = true;
        }

        public override void LoseFocus()
        {
            focused = false;
        }

        public override void RegisterCallbacks()
        {
        }

        public override void UnregisterCallbacks()
        {
        }
    }
}
