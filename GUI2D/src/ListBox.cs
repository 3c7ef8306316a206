#region File Description

/// <summary>
/// ListBox.cs interface for widget with scroll and elements
/// </summary>

#endregion

#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

#endregion

namespace GUI2D
{
    /// <summary>
    /// A scrollable list of strings that shows listShowCapacity rows at a time. It has arrow
    /// buttons for scrolling, selection by mouse click, and a two-step gamepad mode: A starts
    /// browsing with a highlighted row, up and down move the highlight, a second A commits it as
    /// the selection and B cancels. Every change of selection raises ListElementSelectedEvent with
    /// null args.
    /// </summary>
    public class ListBox : BasicControl
    {
        private Button arrowUp;
        private Button arrowDown;
        private Texture2D itemBackground;
        private string fontName;
        private SpriteFont font;
        /// <summary>
        /// Index of the item drawn in the top row. CheckListFitsWindow keeps it between 0 and the
        /// last start index that still fills the window.
        /// </summary>
        private int listWindowStartIndex;
        private Vector2 pos;
        private Rectangle listBoxRect;
        /// <summary>
        /// Guards RegisterCallbacks and UnregisterCallbacks, so calling Activate or Deactivate
        /// twice does not subscribe or unsubscribe the handlers twice.
        /// </summary>
        private bool registered;

        /// <summary>
        /// True while gamepad browsing is on, from the A press that starts it to the A or B press
        /// that ends it. While it is true the list takes up and down input for itself.
        /// </summary>
        private bool absorvingGamePadInputs;

        private event OnButtonPressed listElementSelectedEvent;
        #region Properties

        public override bool IsAbsorbingGamePadInputs { get { return absorvingGamePadInputs; } }
        public SpriteFont Font { get { return font; } set { font = value; } }
        public string FontName { get { return fontName; } }
        public Color ItemColor { get { return itemColor; } set { itemColor = value; } }
        public Color SelectedItemColor { get { return selectedItemColor; } set { selectedItemColor = value; } }
        public List<string> Items { get { return items; } }
        public int SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set
            {
                // Only -1 (no selection) through items.Count - 1 are accepted. Out-of-range values
                // and the current value are ignored silently, so setting the same index twice
                // raises the event once. Unlike a mouse or gamepad selection, no sound plays here.
                if (value >= -1 && value < items.Count && selectedItemIndex != value)
                {
                    selectedItemIndex = value;
                    if (listElementSelectedEvent != null)
                        listElementSelectedEvent(this, null);
                }
            }
        }

        public string SelectedItem
        {
            get
            {
                // Returns null when nothing is selected, and also when the index points past the
                // end after items were removed.
                if (selectedItemIndex >= 0 && selectedItemIndex < items.Count)
                    return items[selectedItemIndex];
                else
                    return null;
            }
        }

        public int Width { get { return listBoxRect.Width; } }
        public int Height { get { return listBoxRect.Height; } }
        public Rectangle ListBoxRectangle { get { return listBoxRect; } }
        public string SelectionSound
        {
            get { return selectionSound; }
            set { selectionSound = value; }
        }
        #endregion

        private int listShowCapacity = 4;
        /// <summary>
        /// The constructor overwrites this with the measured font height, so this default is used
        /// only until then.
        /// </summary>
        private int elemHeight = 20;
        private int elemWidth = 200;
        private Color itemColor = Color.White;
        private Color selectedItemColor = Color.Red;
        private List<string> items = new List<string>();
        private int selectedItemIndex = -1;
        /// <summary>
        /// How long up or down has been held, carried from frame to frame and updated by reference
        /// in XboxControllerHelper.CheckGamePadUpAndDown.
        /// </summary>
        private float timePressingGamePadButton = 0f;
        private float timePressingGamePadButtonToRepeat = 0.5f;
        /// <summary>
        /// The row highlighted during gamepad browsing, or -1 outside browsing.
        /// </summary>
        private int focusedItemIndex = -1;
        private Color focusedColor = new Color(255, 224,224);
        private Color focusedItemColor = Color.Blue;
        private Color focusedAndSelectedItemColor = Color.BlueViolet;
        private string selectionSound = GUIDefaultSounds.ListBoxSelectionChange;

        /// <summary>
        /// Creates a list box
        /// </summary>
        /// <param name="screen">screen this control belongs to</param>
        /// <param name="pos">position</param>
        /// <param name="width">width of the list box</param>
        /// <param name="listShowCapacity">number of items shown at once</param>
        /// <param name="fontName">font used for the items</param>
        public ListBox(Screen screen, Vector2 pos, int width, int listShowCapacity, string fontName) : base(screen)
        {
            this.listShowCapacity = listShowCapacity;
            this.fontName = fontName;
            this.pos = pos;
            // The font must be loaded before GenerateListElemBackgroundTexture, which measures it
            // to set elemHeight. That call in turn must run before windowHeight is computed from
            // elemHeight.
            font = screen.ContentManager.Load<SpriteFont>(fontName);
            this.elemWidth = width;
            GenerateListElemBackgroundTexture();

            // pos is a fraction of the screen's window and is turned into pixels by truncation
            // here. PointInListBox rounds instead, so the two positions can differ by one pixel.
            int winX = screen.WindowRect.X + (int)(pos.X * screen.WindowRect.Width);
            int winY = screen.WindowRect.Y + (int)(pos.Y * screen.WindowRect.Height);
            // Example: a font 20 pixels high and a capacity of 4 give a box 80 pixels high.
            int windowHeight = listShowCapacity * elemHeight;
            listBoxRect = new Rectangle(winX, winY, width, windowHeight);

            // Should seem really good at almost every resolution...Although buttons
            // could collide in some cases with some text
            float arrowPosX = (float)(width - 28) / screen.WindowRect.Width;
            // Button positions are also window fractions, so the pixel offsets are divided by the
            // window size. The arrows sit 28 pixels in from the right edge, the up arrow at the
            // top and the down arrow 32 pixels above the bottom. With width 200 in an 800-pixel
            // window, the x offset is 172 / 800 = 0.215.
            float arrowDownPosY = (float)(windowHeight - 32) / screen.WindowRect.Height;
            arrowUp = new Button(screen, new string[] { "Buttons/Arrow_Up_Normal", "Buttons/Arrow_Up_Focused",
                "Buttons/Arrow_Up_Pressed" }, new Vector2(pos.X + arrowPosX, pos.Y));
            arrowDown = new Button(screen, new string[] { "Buttons/Arrow_Down_Normal", "Buttons/Arrow_Down_Focused",
                "Buttons/Arrow_Down_Pressed" }, new Vector2(pos.X + arrowPosX, pos.Y + arrowDownPosY));
        }

        #region Delegate declaration and events
        /// <summary>
        /// Raised with null args on every change of selection index. This includes the case where
        /// CheckListFitsWindow clears a selection that fell off the end of the list.
        /// </summary>
        public event OnButtonPressed ListElementSelectedEvent
        {
            add { listElementSelectedEvent += value; }
            remove { listElementSelectedEvent -= value; }
        }
        #endregion

        /// <summary>
        /// Loads resources
        /// </summary>
        public override void LoadResources()
        {
            arrowUp.LoadResources();
            arrowDown.LoadResources();
        }

        /// <summary>
        /// Activates the control
        /// </summary>
        public override void Activate()
        {
            active = true;
            arrowUp.Activate();
            arrowDown.Activate();
            // Handlers are subscribed only after the arrow buttons are active. Deactivate undoes
            // these steps in reverse order.
            RegisterCallbacks();
        }

        /// <summary>
        /// Deactivates the control
        /// </summary>
        public override void Deactivate()
        {
            UnregisterCallbacks();
            arrowUp.Deactivate();
            arrowDown.Deactivate();
            active = false;
        }

        /// <summary>
        /// Does control render
        /// </summary>
        /// <param name="elapsedInSecs"></param>
        public override void Render(float elapsedInSecs)
        {
            // Every row background is tinted with focusedColor while the control has focus, so the
            // whole box shows focus.
            Color color = focused ? focusedColor : Color.White;

            int elemPosY = listBoxRect.Y;

            // All listShowCapacity backgrounds are drawn even when there are fewer items, so the
            // box keeps its size and the empty rows stay blank.
            for (int i = 0; i < listShowCapacity; i++)
            {
                screen.SpriteBatch.Draw(itemBackground, 
                    new Rectangle(listBoxRect.X, elemPosY, elemWidth, elemHeight), color);
                elemPosY += elemHeight;
            }

            // Print elements
            elemPosY = listBoxRect.Y;
            // Draws only the items inside the window and stops at the end of the list.
            for (int i = listWindowStartIndex; i < items.Count && i < listWindowStartIndex + listShowCapacity; i++)
            {
                Color c;
                // Colour precedence is highlighted and selected, then selected, then highlighted,
                // then plain.
                if (i == selectedItemIndex && i == focusedItemIndex)
                    c = focusedAndSelectedItemColor;
                else if (i == selectedItemIndex)
                    c = selectedItemColor;
                else if (i == focusedItemIndex)
                    c = focusedItemColor;
                else
                    c = itemColor;

                // Text is inset 6 pixels from the left of the row and 2 pixels from its top.
                screen.SpriteBatch.DrawString(font, items[i], new Vector2(listBoxRect.X + 6, elemPosY + 2), c);
                elemPosY += elemHeight;
            }

            arrowUp.Render(elapsedInSecs);
            arrowDown.Render(elapsedInSecs);
        }

        /// <summary>
        /// Updates logic
        /// </summary>
        /// <param name="elapsedInSecs"></param>
        public override void Update(float elapsedInSecs)
        {
            arrowUp.Update(elapsedInSecs);
            arrowDown.Update(elapsedInSecs);

            // Runs every frame. Items added or removed through Items are then clamped into the
            // window, and a selection beyond the new end is cleared.
            CheckListFitsWindow();
        }

        /// <summary>
        /// Switches to true the focus property of the control
        /// </summary>
        public override void GainFocus()
        {
            focused = true;
        }

        /// <summary>
        /// Switches to false the focus property of the control
        /// </summary>
        public override void LoseFocus()
        {
            focused = false;
        }

        /// <summary>
        /// Register the control in callbacks
        /// </summary>
        public override void RegisterCallbacks()
        {
            if (registered)
                return;

            screen.InputManager.MouseUpdateEvent += new OnMouseEvent(OnMouseUpdateEvent);
            screen.InputManager.LeftMouseButtonReleasedEvent += new OnMouseEvent(OnLeftMouseButtonReleasedEvent);
            arrowUp.ButtonPressedEvent += new OnButtonPressed(OnArrowUpButton);
            arrowDown.ButtonPressedEvent += new OnButtonPressed(OnArrowDownButton);

            // Xbox360Controller buttons events
            screen.InputManager.GamePadUpdateEvent += new OnGamePadEvent(OnGamePadUpdate);
            screen.InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadAButtonReleased);
            screen.InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadBButtonReleased);
            registered = true;
        }

        /// <summary>
        /// Unregister the control in callbacks
        /// </summary>
        public override void UnregisterCallbacks()
        {
            if (!registered)
                return;

            // These new delegates compare equal to the ones added in RegisterCallbacks, because
            // delegate equality goes by target and method, so the removal takes effect.
            screen.InputManager.MouseUpdateEvent -= new OnMouseEvent(OnMouseUpdateEvent);
            screen.InputManager.LeftMouseButtonReleasedEvent -= new OnMouseEvent(OnLeftMouseButtonReleasedEvent);
            arrowUp.ButtonPressedEvent -= new OnButtonPressed(OnArrowUpButton);
            arrowDown.ButtonPressedEvent -= new OnButtonPressed(OnArrowDownButton);

            // Xbox360Controller buttons events
            screen.InputManager.GamePadUpdateEvent -= new OnGamePadEvent(OnGamePadUpdate);
            screen.InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadAButtonReleased);
            screen.InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadBButtonReleased);
            registered = false;
        }

        public void OnArrowUpButton(object sender, EventArgs args)
        {
            // The start index may go below 0 or past the last full page here; CheckListFitsWindow
            // clamps it straight after.
            listWindowStartIndex--;
            CheckListFitsWindow();
        }

        public void OnArrowDownButton(object sender, EventArgs args)
        {
            listWindowStartIndex++;
            CheckListFitsWindow();
        }

        /// <summary>
        /// Callback method for mouse update event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public override void OnMouseUpdateEvent(object sender, MouseEventArgs args)
        {
            // Focus follows the pointer with no enabled check, so a disabled list still shows
            // hover focus.
            if(PointInListBox(args.X, args.Y))
                GainFocus();
            else
                LoseFocus();
        }

        /// <summary>
        /// Callback method for left mouse button release event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public override void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (!enabled)
                return;

            // PointInListBox excludes the 28-pixel arrow strip on the right, so clicks on the
            // arrows do not select a row.
            if (!PointInListBox(args.X, args.Y))
                return;

            // Finds the row under the pointer by integer division. Example: with the box top at
            // 100 and rows 20 pixels high, a click at y 145 gives row 2. With listWindowStartIndex
            // 3, that selects item 5.
            int idxSelected = (args.Y - listBoxRect.Y) / elemHeight;
            // Keeps the row inside the window when PointInListBox's rounded top sits one pixel
            // below listBoxRect.Y and the click lands on the last pixel.
            idxSelected = Math.Min(idxSelected, listShowCapacity - 1);
            idxSelected += listWindowStartIndex;
            // A click on an empty row gives -1, which clears any selection and plays the sound if
            // one was set.
            if (idxSelected < 0 || idxSelected >= items.Count)
                idxSelected = -1;

            // The selection changes whether or not a handler is subscribed; the event is raised
            // only when one is.
            if (idxSelected != selectedItemIndex)
            {
                if(selectionSound != null)
                    GUIAudioManager.Instance.PlayCue(selectionSound);
                selectedItemIndex = idxSelected;
                if (listElementSelectedEvent != null)
                    listElementSelectedEvent(this, null);
            }
        }
  
        /// <summary>
        /// Callback method for gamepad A button released event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">gamepad event args</param>
        public void OnGamePadAButtonReleased(object sender, GamePadEventArgs args)
        {
            if (!focused || !enabled)
                return;

            if (!absorvingGamePadInputs)
            {
                absorvingGamePadInputs = true;
                // Browsing starts on the current selection, or on row 0 when no valid item is
                // selected. This also happens with an empty list, where the update handler then
                // does nothing because it needs items.
                if (selectedItemIndex < 0 || selectedItemIndex >= items.Count)
                    focusedItemIndex = 0;
                else
                    focusedItemIndex = selectedItemIndex;
                return;
            }
            else
            {
                // Committing plays the sound and raises the event only if the highlighted row
                // is an item and differs from the selection; browsing ends either way.
                if (focusedItemIndex != selectedItemIndex && focusedItemIndex != -1 && focusedItemIndex < items.Count)
                {
                    if (selectionSound != null)
                        GUIAudioManager.Instance.PlayCue(selectionSound);
                    selectedItemIndex = focusedItemIndex;
                    if (listElementSelectedEvent != null)
                        listElementSelectedEvent(this, null);

                }
                // Ending browsing clears the highlight, so Render stops colouring that row.
                focusedItemIndex = -1;
                absorvingGamePadInputs = false;
            }
        }

        /// <summary>
        /// Callback method for gamepad B button released event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">gamepad event args</param>
        public void OnGamePadBButtonReleased(object sender, GamePadEventArgs args)
        {
            if (!focused || !enabled)
                return;

            // B ends browsing and leaves the selection unchanged. Outside browsing it does nothing
            // here.
            if (absorvingGamePadInputs)
            {
                focusedItemIndex = -1;
                absorvingGamePadInputs = false;
            }

        }

        /// <summary>
        /// Callback method for gamepad update event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">gamepad event args</param>
        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {
            // Runs only while browsing. The screen sees browsing through IsAbsorbingGamePadInputs
            // and stops moving focus between controls meanwhile.
            if (!focused || !enabled || !absorvingGamePadInputs)
                return;

            int goUpOrDown;
            XboxControllerHelper.CheckGamePadUpAndDown(args, timePressingGamePadButtonToRepeat, out goUpOrDown, 
                ref timePressingGamePadButton);

            // The items.Count > 0 check keeps the modulo below from dividing by zero.
            if (goUpOrDown != 0 && items.Count > 0)
            {
                // Down (+1) wraps from the last item to 0: with 5 items, 4 goes to 0.
                if (goUpOrDown == 1)
                    focusedItemIndex = (focusedItemIndex + 1) % items.Count;
                else
                {
                    // Up wraps from 0 to the last item, and -1 also goes to the last item.
                    if (focusedItemIndex <= 0)
                        focusedItemIndex = items.Count - 1;
                    else
                        focusedItemIndex -= 1;
                }

                if (focusedItemIndex >= 0 && focusedItemIndex < items.Count)
                {
                    // Scrolls the window by the least amount that shows the highlighted row.
                    // Example: with capacity 4 and start 2, moving the highlight to 6 puts it past
                    // row 5, so start becomes 3. Wrapping to 0 sets start to 0.
                    if (focusedItemIndex < listWindowStartIndex)
                        listWindowStartIndex = focusedItemIndex;
                    else if (focusedItemIndex > listWindowStartIndex + listShowCapacity - 1)
                        listWindowStartIndex = focusedItemIndex - (listShowCapacity - 1);
                }
            }
        }

        /// <summary>
        /// Hit test in pixels built from pos and the window with rounding. It covers the full
        /// height but leaves out the right 28 pixels, where the arrows sit.
        /// </summary>
        public bool PointInListBox(int x, int y)
        {
            int listBoxAbsPosX = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int listBoxAbsPosY = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

            return x >= listBoxAbsPosX && y >= listBoxAbsPosY &&
                x - listBoxAbsPosX < listBoxRect.Width - 28 && y - listBoxAbsPosY < listBoxRect.Height;
        }

        private void CheckListFitsWindow()
        {
            // Clamps a negative start to 0.
            while (listWindowStartIndex < 0)
                listWindowStartIndex = 0;

            // Pulls the window back so the last page is full when there are enough items; with
            // fewer items than rows it ends at 0. Example: with 10 items and capacity 4, start 8
            // becomes 6.
            while (listWindowStartIndex > 0 && listWindowStartIndex + listShowCapacity > items.Count)
                listWindowStartIndex--;

            // A selection left past the end after items were removed is cleared and reported
            // through the event, with no sound.
            if (selectedItemIndex >= 0 && selectedItemIndex >= items.Count)
            {
                selectedItemIndex = -1;
                if (listElementSelectedEvent != null)
                    listElementSelectedEvent(this, null);
            }
        }

        private void GenerateListElemBackgroundTexture()
        {
            // The row height is the measured height of a sample string in this font.
            Vector2 itemSize = font.MeasureString("lystItem");
            elemHeight = (int)itemSize.Y;

            // Render stretches this one texture over every row.
            itemBackground = screen.ContentManager.Load<Texture2D>("Buttons/BackComboBox");
        }
    }
}
