/*
 * Shows one string at a time from a list over a background image, with left and right arrow
 * buttons and gamepad left/right input that step the selection and wrap at both ends. The
 * selection is an index into options, where -1 means nothing selected, and every path that changes
 * it raises SelectedElementChangedEvent with null arguments. LoadResources must run before
 * Activate, Render or the callbacks, because it loads the texture and font and builds both arrow
 * buttons. Activate attaches the arrow and gamepad handlers and Deactivate removes them, while
 * Update re-checks each frame that the index still fits the list.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI2D
{
    public class ComboBox : BasicControl
    {
        /// <summary>
        /// The setter ignores null or empty lists and keeps the current one. A shorter list clears
        /// the selection through CheckSelectionInRange: index 4 with a new three-item list becomes
        /// -1 and raises the event.
        /// </summary>
        public List<string> Options
        {
            get { return options; }
            set
            {
                if (value != null && value.Count > 0)
                {
                    // The list is kept by reference, so later changes the caller makes to it show
                    // up here; Update catches any change that leaves the index out of range.
                    options = value;
                    CheckSelectionInRange();
                }
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // An out-of-range value is turned into -1 first, so one assignment raises at most
                // one event, and none when nothing was selected.
                if (value >= options.Count || value < -1)
                    value = -1;
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    if (SelectedElementChangedEvent != null)
                        SelectedElementChangedEvent(this, null);
                }
            }
        }

        /// <summary>
        /// Returns null for -1; any other value indexes options directly and relies on the range
        /// checks in the setters, Update and Render.
        /// </summary>
        public string SelectedElement
        {
            get
            {
                if (selectedIndex >= 0)
                    return options[selectedIndex];
                return null;
            }
        }

        public Color TextColor
        {
            get
            {
                return textColor;
            }
            
            set
            {
                textColor = value;
            }
        }

        #region Attributes
        private Color textColor = Color.White;
        private Color focusedColor = new Color(255, 224, 224);

        private string backImagePath;
        private string fontName;

        private Texture2D backImage;

        private SpriteFont font;

        private int selectedIndex = -1;

        private List<string> options;

        private Button leftArrow;
        private Button rightArrow;

        private Vector2 pos;

        // Repetition when pressing a GamePad button
        private float timePressingGamePadButton;
        /// <summary>
        /// Passed to XboxControllerHelper together with the hold timer above, which the helper
        /// reads and updates through ref between calls.
        /// </summary>
        private float timePressingGamePadButtonToRepeat = 0.5f;
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores the arguments, and no content is loaded until LoadResources. pos is a
        /// fraction of the screen's window, as Render shows by scaling it with WindowRect.
        /// </summary>
        public ComboBox(Screen screen, Vector2 pos, string fontName, string backImagePath,
            Color textColor, List<string> options)
            : base(screen)
        {
            this.pos = pos;
            this.backImagePath = backImagePath;
            this.fontName = fontName;
            this.textColor = textColor;
            this.options = options;
        }
        #endregion

        #region Events
        public event OnSelectedElemChange SelectedElementChangedEvent;
        #endregion

        #region Resource Loading
        public override void LoadResources()
        {
            // Load resources
            backImage = screen.ContentManager.Load<Texture2D>(backImagePath);
            font = screen.ContentManager.Load<SpriteFont>(fontName);

            // Determine pixel position of the left arrow (slightly adjusted iteratively...)
            float adjustment = 12.0f / screen.WindowRect.Height;

            // Left arrow
            string[] paths = { "Buttons/Arrow_Left_Normal", "Buttons/Arrow_Left_Focused",
                "Buttons/Arrow_Left_Pressed" };
            // Both arrows sit 12 pixels below pos, converted to a window fraction: with a
            // 720-pixel-high window the offset is 12/720, about 0.0167.
            leftArrow = new Button(screen, paths, new Vector2(pos.X, pos.Y + adjustment));
            leftArrow.LoadResources();

            // Determine pixel position of the right arrow (slightly adjusted iteratively...)
            float width = (float)(backImage.Width - 32) / screen.WindowRect.Width;

            paths = new string[] { "Buttons/Arrow_Right_Normal", "Buttons/Arrow_Right_Focused",
                                   "Buttons/Arrow_Right_Pressed" };
            // The right arrow is placed the background's width minus 32 pixels to the right, as a
            // fraction of window width; a 256-pixel image in a 1280-pixel window gives 224/1280 =
            // 0.175.
            rightArrow = new Button(screen, paths, new Vector2(pos.X + width, pos.Y + adjustment));
            rightArrow.LoadResources();
        }
        #endregion

        #region Overriden Methods

#region LifeCycle
        /// <summary>
        /// RegisterCallbacks also registers the arrows' own callbacks, and Deactivate undoes the
        /// steps in reverse order. Each Activate needs a matching Deactivate, since a second
        /// registration would make every handler run twice per event.
        /// </summary>
        public override void Activate()
        {
            leftArrow.Activate();
            rightArrow.Activate();
            active = true;
            RegisterCallbacks();
        }

        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
            leftArrow.Deactivate();
            rightArrow.Deactivate();
        }
#endregion


        public override void Render(float elapsedInSecs)
        {
            Color backColor = focused ? focusedColor : Color.White;

            // Converts pos from window fractions to pixels: a window at X = 0 that is 1280 wide,
            // with pos.X = 0.25, gives absX = 320.
            int absX = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int absY = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

            Rectangle rect = new Rectangle(absX, absY, backImage.Width, backImage.Height);

            screen.SpriteBatch.Draw(backImage, rect, backColor);

            // The range is tested again here because the shared list can change between Update and
            // Render.
            if (selectedIndex > -1 && selectedIndex < options.Count)
            {
                Vector2 center = new Vector2(absX + backImage.Width / 2, absY + backImage.Height / 2);
                Vector2 strSize = font.MeasureString(SelectedElement);
                Vector2 strPos = center - strSize * 0.5f;
                strPos.Y += 4;
                screen.SpriteBatch.DrawString(font, SelectedElement, strPos, textColor);
            }

            leftArrow.Render(elapsedInSecs);
            rightArrow.Render(elapsedInSecs);
        }


        public override void Update(float elapsedInSecs)
        {
            CheckSelectionInRange();
        }

        #region Control
        public override void GainFocus()
        {
            focused = true;
        }

        public override void LoseFocus()
        {
            focused = false;
        }
        #endregion

        #region input
        public override void RegisterCallbacks()
        {
            leftArrow.RegisterCallbacks();
            rightArrow.RegisterCallbacks();
            leftArrow.ButtonPressedEvent += OnLeftArrowButton;
            rightArrow.ButtonPressedEvent += OnRightArrowButton;
            screen.InputManager.GamePadUpdateEvent += OnGamePadUpdate;
        }

        public override void UnregisterCallbacks()
        {
            leftArrow.UnregisterCallbacks();
            rightArrow.UnregisterCallbacks();
            leftArrow.ButtonPressedEvent -= OnLeftArrowButton;
            rightArrow.ButtonPressedEvent -= OnRightArrowButton;
            screen.InputManager.GamePadUpdateEvent -= OnGamePadUpdate;
        }
        #endregion

        #endregion

        #region Other Methods
        /// <summary>
        /// Clears an out-of-range index to -1 and raises the event once. An index of -1 is left
        /// alone, so an empty list with no selection raises nothing.
        /// </summary>
        private void CheckSelectionInRange()
        {
            if (selectedIndex >= options.Count || selectedIndex < -1)
            {
                if (selectedIndex != -1)
                {
                    selectedIndex = -1;
                    if (SelectedElementChangedEvent != null)
                        SelectedElementChangedEvent(this, null);
                }
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Steps back and wraps to the last option; from -1 the index goes to -2 and so lands on
        /// options.Count - 1. The event is raised even when the index ends where it began, as with
        /// a single option. These arrow handlers do not look at focus or enabled state, unlike
        /// OnGamePadUpdate.
        /// </summary>
        public void OnLeftArrowButton(object sender, EventArgs args)
        {
            if (options.Count == 0)
                return;

            selectedIndex--;

            if (selectedIndex < 0)
            {
                selectedIndex = options.Count - 1;
            }

            if (SelectedElementChangedEvent != null)
                SelectedElementChangedEvent(this, null);
        }

        /// <summary>
        /// Steps forward with wrap; from -1 the first option becomes selected.
        /// </summary>
        public void OnRightArrowButton(object sender, EventArgs args)
        {
            if (options.Count == 0)
                return;

            selectedIndex++;

            if (selectedIndex >= options.Count)
            {
                selectedIndex = 0;
            }

            if (SelectedElementChangedEvent != null)
                SelectedElementChangedEvent(this, null);
        }

        /// <summary>
        /// Reacts only while focused, enabled and holding options. The hold timer field goes to the
        /// helper by ref so the hold time is kept across calls. Command 1 steps forward and any
        /// other nonzero value steps back.
        /// </summary>
        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {
            if (!focused || !enabled || options.Count <= 0)
                return;

            int command;
            XboxControllerHelper.CheckGamePadLeftAndRight(args, timePressingGamePadButtonToRepeat,
                out command, ref timePressingGamePadButton);

            // Move the menu according to the resulting movement
            if (command != 0)
            {
                if (command == 1)
                {
                    selectedIndex++;
                    if (selectedIndex >= options.Count)
                        selectedIndex = 0;
                }
                else
                {
                    selectedIndex--;
                    if (selectedIndex < 0)
                        selectedIndex = options.Count - 1;
                }

                if (SelectedElementChangedEvent != null)
                    SelectedElementChangedEvent(this, null);
            }
        }
        #endregion
    }
}
