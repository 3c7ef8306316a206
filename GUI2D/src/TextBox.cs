/*
 * Implements a text entry field drawn as a tinted rectangle with text and a blinking cursor.
 * Activate resets the cursor and subscribes OnKeyReleased. That handler edits text at cursorPos
 * only while the box is focused, uses CharacterFromKey to turn keys into characters, and raises
 * TextChangedEvent after any change. Update drives the blink and clamps cursorPos to the text
 * length, which Render relies on when it measures the text before the cursor. Position and size
 * are fractions of the screen's window rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace GUI2D
{
    public class TextBox : BasicControl
    {
        /// <summary>
        /// Seconds the cursor stays shown or hidden before it toggles.
        /// </summary>
        public const float CursorStatesTime = 0.5f;

        string fontName;
        SpriteFont font;
        Texture2D background;

        Vector2 pos;
        Vector2 size;

        string text = "";
        /// <summary>
        /// Typing stops adding characters once text reaches this length; the constructors set it
        /// from maxNumLetters.
        /// </summary>
        int maxSizeText = 1;

        Color backgroundCol = Color.White;
        Color textCol = Color.Black;

        bool multiline;
        bool drawingCursor = true;
        /// <summary>
        /// Index in text where the next character goes; 0 is before the first character.
        /// </summary>
        int cursorPos;
        float timeInCursorState;

        public SpriteFont Font
        {
            get { return font; }
        }

        public string Text 
        {
            get { return text; }
            set { text = value; }
        }

        public Vector2 Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        public Vector2 Size
        {
            get { return size; }
            set { size = value; }
        }

        public int MaxSizeText
        {
            get { return maxSizeText; }
            set { maxSizeText = value; }
        }

        public Color BackgroundColor
        {
            get { return backgroundCol; }
            set { backgroundCol = value; }
        }

        public Color TextColor
        {
            get { return textCol;  }
            set { textCol = value;  }
        }

        public bool Multiline
        {
            get { return multiline; }
            set { multiline = value; }
        }

        public TextBox(Screen screen, string fontName, Vector2 pos, Vector2 size, int maxNumLetters,
            Color backgroundCol, Color textCol)
        : base(screen)
        {
            this.fontName = fontName;
            this.pos = pos;
            this.size = size;
            this.maxSizeText = maxNumLetters;
            this.backgroundCol = backgroundCol;
            this.textCol = textCol;
        }

        /// <summary>
        /// Keeps the default white background and black text colours.
        /// </summary>
        public TextBox(Screen screen, string fontName, Vector2 pos, Vector2 size, int maxNumLetters)
        : base(screen)
        {
            this.fontName = fontName;
            this.pos = pos;
            this.size = size;
            this.maxSizeText = maxNumLetters;
        }

        public event OnButtonPressed TextChangedEvent;

        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);
            // A 2x2 white texture stretched over the box; tinting white with backgroundCol in
            // Render yields any background colour.
            background = new Texture2D(screen.GraphicsDevice, 2, 2, 1, TextureUsage.None, SurfaceFormat.Color);
            Color[] color = new Color[] { Color.White, Color.White, Color.White, Color.White };
            background.SetData<Color>(color);
        }

        public override void Activate()
        {
            active = true;
            // Each activation starts with the cursor at the beginning, visible, with a fresh blink
            // timer.
            cursorPos = 0;
            drawingCursor = true;
            timeInCursorState = 0.0f;
            RegisterCallbacks();
        }

        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
        }
        

        public override void Render(float elapsedInSecs)
        {
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

            // Example: window width 800 and size.X 0.5 give a 400-pixel-wide box.
            int width = (int)Math.Round((screen.WindowRect.Width * size.X));
            int height = (int)Math.Round((screen.WindowRect.Height * size.Y));

            // Draw background first
            screen.SpriteBatch.Draw(background, new Rectangle(x, y, width, height), backgroundCol);
            screen.SpriteBatch.DrawString(font, text, new Vector2(x + 5, y + 2), textCol);

            // Draw cursor if we can
            if (drawingCursor)
            {
                // Figure out where cursor should be
                string textTilNow = text.Substring(0, cursorPos);
                // The measured width of the text before the cursor places it. Taking that prefix
                // needs cursorPos between 0 and text.Length, which Update maintains.
                Vector2 sizeTillNow = font.MeasureString(textTilNow);

                // The cursor is drawn after the text width, offset 5 pixels right as the text is.
                screen.SpriteBatch.DrawString(font, "|", new Vector2(x + 5 + sizeTillNow.X, y), textCol);
            }
        }

        public override void Update(float elapsedInSecs)
        {
            // Blink cursor
            timeInCursorState += elapsedInSecs;
            // Subtracting rather than resetting keeps the leftover time, so the blink does not
            // drift with frame length; a gap longer than 0.5 s still toggles only once per Update.
            if (timeInCursorState > CursorStatesTime)
            {
                timeInCursorState -= CursorStatesTime;
                drawingCursor = !drawingCursor;
            }

            // Update cursor bounds
            if (cursorPos < 0)
                cursorPos = 0;
            // Text can be replaced through the setter, which may leave cursorPos past the new end
            // until this clamp.
            if (cursorPos > text.Length)
                cursorPos = text.Length;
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
            screen.InputManager.KeyReleasedEvent += OnKeyReleased;
        }

        public override void UnregisterCallbacks()
        {
            screen.InputManager.KeyReleasedEvent -= OnKeyReleased;
        }

        #region Protected Methods
        protected char CharacterFromKey(KeyEventArgs args)
        {
            // 0 means no character, and the caller ignores it. The arithmetic relies on Keys.A to
            // Keys.Z and Keys.D0 to Keys.D9 being consecutive: Keys.C with shift gives 'A' + 2 =
            // 'C', and Keys.D7 gives '7'. Other keys, punctuation included, give 0.
            char c = (char)0;

            // Letters, digits, space and Enter; letters are upper case while shift is held.
            if (args.key >= Keys.A && args.key <= Keys.Z)
                c = (char)((args.shiftPressed ? 'A' : 'a') + (args.key - Keys.A));
            else if (args.key >= Keys.D0 && args.key <= Keys.D9)
                c = (char)('0' + (args.key - Keys.D0));
            else if (args.key == Keys.Space)
                c = ' ';
            else if (args.key == Keys.Enter)
                c = '\n';

            // Make sure the char isn't too big
            if (((int)c) > 127)
                return (char)0;

            return c;
        }
        #endregion

        #region Events

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Only the focused box takes the keys, so several boxes on one screen do not all type.
            if (!focused)
                return;

            bool specialKey = false;
            // The old text is kept to decide at the end whether anything changed.
            string oldText = text;

            switch (args.key)
            {
                case Keys.Back:
                    {
                        // Backspace removes the character before the cursor: "abc" with the cursor
                        // at 2 becomes "ac" with the cursor at 1. At position 0 nothing happens.
                        if (cursorPos > 0)
                        {
                            // move backwards one keypress
                            string textBefore = text.Substring(0, cursorPos - 1);
                            string textAfter = text.Substring(cursorPos);

                            text = textBefore + textAfter;
                            cursorPos--;
                        }

                        specialKey = true;
                    }
                    break;
                // Up and Down only mark the key as handled; the cursor stays where it is.
                case Keys.Up:
                    specialKey = true;
                    break;
                case Keys.Down:
                    specialKey = true;
                    break;
                case Keys.Left:
                    {
                        cursorPos = Math.Max(0, cursorPos - 1);
                        specialKey = true;
                    }
                    break;
                case Keys.Right:
                    {
                        cursorPos = Math.Min(text.Length, cursorPos + 1);
                        specialKey = true;
                    }
                    break;
                case Keys.Delete:
                    {
                        // Delete removes the character at the cursor and leaves the cursor in
                        // place: "abc" with the cursor at 1 becomes "ac".
                        if (cursorPos < text.Length)
                        {
                            // backspace the text on the right
                            string textBefore = text.Substring(0, cursorPos);
                            string textAfter = text.Substring(cursorPos + 1);

                            text = textBefore + textAfter;
                        }

                        specialKey = true;
                    }
                    break;
            }

            // Insertion stops once text reaches maxSizeText, but the editing keys above still work
            // at the limit.
            if (!specialKey && text.Length < maxSizeText)
            {
                // Add the new character
                char c = CharacterFromKey(args);

                if (c != 0)
                {
                    // Enter yields '\n', which only multiline boxes insert; single-line boxes drop
                    // it.
                    if (multiline || c != '\n')
                    {
                        if (cursorPos < text.Length)
                        {
                            // insert the text at the linked pos
                            string textBefore = text.Substring(0, cursorPos);
                            string textAfter = text.Substring(cursorPos);

                            text = textBefore + c + textAfter;
                        }
                        else
                        {
                            text += c;
                        }

                        // The cursor moves past the new character, so typing continues in order.
                        cursorPos++;
                    }
                }
            }

            // String != compares contents, so the event fires only on a real change; Left, Right
            // and a Backspace at position 0 raise nothing. Listeners receive null event args.
            if (oldText != text)
            {
                // Raise the TextChangedEvent if any delegates are listening
                if (TextChangedEvent != null)
                {
                    TextChangedEvent(this, null);
                }
            }
        }
        #endregion
    }
}
