#region File Description

/// <summary>
/// Screen class manages what is shown on screen
/// </summary>

#endregion

#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

#endregion

namespace GUI2D
{
    /// <summary>
    /// A screen owns a list of controls, forwards load, activate, render, update and input events
    /// to them in list order, and moves gamepad focus between the controls that allow it.
    /// </summary>
    public class Screen
    {
        /// <summary>
        /// Seconds a direction must stay held before the move repeats; with 0.5 a held direction
        /// moves once at press and again roughly every half second.
        /// </summary>
        protected const float timePressingGamePadButtonToRepeat = 0.5f;

        private ContentManager contentManager;
        private GraphicsDevice graphicsDevice;
        private SpriteBatch spriteBatch;
        private InputManager inputManager;
        private Texture2D backgroundImage;
        private Color backgroundImageColorMask = Color.White;
        private Rectangle windowRect;
        private string name;
        private IControl focusedControl;
        /// <summary>
        /// Stays false until Activate runs, so gamepad events are ignored before activation and
        /// after Deactivate.
        /// </summary>
        private bool active = false;
        private List<IControl> controls = new List<IControl>();
        /// <summary>
        /// -1 means the screen has not set an exit value; Activate resets it to -1 each time.
        /// </summary>
        private int exitValue = -1;
        /// <summary>
        /// Accumulated seconds the current direction has been held; 0 means the next held frame
        /// counts as a fresh press and produces a move.
        /// </summary>
        protected float timePressingGamePadButton = 0f;

        public ContentManager ContentManager { get { return contentManager; } }
        public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }
        public InputManager InputManager { get { return inputManager; } }
        public Texture2D BackgroundImage
        {
            get { return backgroundImage; }
            protected set { backgroundImage = value; } 
        }

        public Color BackgroundImageColorMask
        {
            get { return backgroundImageColorMask; }
            protected set { backgroundImageColorMask = value; }
        }

        public Rectangle WindowRect
        {
            get { return windowRect; }
            protected set { windowRect = value; }
        }

        public string Name
        {
            get { return name; }
            protected set { name = value; }
        }

        /// <summary>
        /// Setting this always calls LoseFocus on the old control before GainFocus on the new one,
        /// so at most one control is focused through this path; null clears focus.
        /// </summary>
        protected IControl FocusedControl
        {
            get { return focusedControl; }
            set 
            {
                if (focusedControl != null)
                    focusedControl.LoseFocus();
                focusedControl = value;
                if (focusedControl != null)
                    focusedControl.GainFocus();
            }
        }

        public bool Active { get { return active; } }
        public int ExitValue { get { return exitValue; } protected set { exitValue = value; } }
        protected List<IControl> Controls { get { return controls; } }
        protected float TimePressingGamePadButton
        {
            get { return timePressingGamePadButton; }
            set { timePressingGamePadButton = value; }
        }
        protected float TimePressingUpOrDownButtonToRepeat
        {
            get { return timePressingGamePadButtonToRepeat; }
        }


        /// <summary>
        /// Creates a screen
        /// </summary>
        /// <param name="name">screen name</param>
        /// <param name="inputManager">input manages to register for callback</param>
        public Screen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager,
            Rectangle rect, string name)
        {
            contentManager = content;
            graphicsDevice = graphics;
            this.spriteBatch = spriteBatch;
            this.inputManager = inputManager;
            windowRect = rect;
            this.name = name;
        }

        /// <summary>
        /// Loads resources
        /// </summary>
        public virtual void LoadResources()
        {
            foreach (IControl control in controls)
                control.LoadResources();

        }

        /// <summary>
        /// Activates the screen
        /// </summary>
        public virtual void Activate()
        {
            // Controls are activated before the screen registers its own callbacks and before
            // active is set, so the screen ignores gamepad events until every control is ready.
            foreach (IControl control in controls)
                control.Activate();
            RegisterCallbacks();
            active = true;
            exitValue = -1;
        }

        /// <summary>
        /// Deactivates the screen
        /// </summary>
        public virtual void Deactivate()
        {
            // Reverse order of Activate: the screen stops reacting first, then its controls are
            // torn down.
            active = false;
            UnregisterCallbacks();

            foreach (IControl control in controls)
                control.Deactivate();
        }

        public virtual void Enable(bool enable)
        {
            for (int i = 0; i < controls.Count; i++)
                controls[i].Enabled = enable;
        }

        /// <summary>
        /// Draws on screen
        /// </summary>
        /// <param name="elapsedInSecs">time elapsed</param>
        public virtual void Render(float elapsedInSecs)
        {
            // All control drawing happens inside this one Begin/End pair, so controls must draw
            // with SpriteBatch and must not call Begin or End themselves.
            SpriteBatch.Begin();
            RenderBackground(elapsedInSecs);
            foreach (IControl control in controls)
                control.Render(elapsedInSecs);
            SpriteBatch.End();
        }

        /// <summary>
        /// Updates screen logic
        /// </summary>
        /// <param name="elapsedInSecs">time elapsed</param>
        public virtual void Update(float elapsedInSecs)
        {
            foreach (IControl control in controls)
                control.Update(elapsedInSecs);
        }

        /// <summary>
        /// Check if a position in the screen is in the window
        /// </summary>
        /// <param name="pt">x, y position</param>
        /// <returns>true if pos in the Point, false otherwise</returns>
        public bool PosInScreen(Point pt)
        {
            // Left and top edges are inclusive, right and bottom exclusive: with X=100 and
            // Width=200, x=299 is inside and x=300 is not.
            return pt.X >= windowRect.X && pt.Y >= windowRect.Y && pt.X - windowRect.X < windowRect.Width &&
                pt.Y - windowRect.Y < windowRect.Height;
        }

        /// <summary>
        /// Check if a position in the screen is in the window
        /// </summary>
        /// <param name="x">x position to check</param>
        /// <param name="y">y position to check</param>
        /// <returns>true if pos is in the window, false otherwise</returns>
        public bool PosInScreen(int x, int y)
        {
            return x >= windowRect.X && y >= windowRect.Y && x - windowRect.X < windowRect.Width &&
                y - windowRect.Y < windowRect.Height;
        }

        protected virtual void RenderBackground(float elapsedInSecs)
        {
            if(backgroundImage != null)
                SpriteBatch.Draw(backgroundImage, windowRect, backgroundImageColorMask);
        }

        /// <summary>
        /// Registers the screen for callbacks
        /// </summary>
        protected virtual void RegisterCallbacks()
        { 
            // Each Activate adds a handler, so Activate must be paired with Deactivate or the
            // handler runs once per extra registration.
            inputManager.GamePadUpdateEvent += new OnGamePadEvent(OnGamePadUpdateEvent);
            inputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadBButtonReleasedEvent);
        }

        /// <summary>
        /// Unregisters the screen from callback events
        /// </summary>
        protected virtual void UnregisterCallbacks()
        { 
            // Removal with a fresh delegate works because delegate equality compares target and
            // method, not the delegate instance.
            inputManager.GamePadUpdateEvent -= new OnGamePadEvent(OnGamePadUpdateEvent);
            inputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadBButtonReleasedEvent);
        }

        /// <summary>
        /// Inserts a control
        /// </summary>
        /// <param name="control"></param>
        protected void AddControl(IControl control)
        {
            // Null and duplicate controls are ignored, so a control appears at most once and its
            // Screen points back here.
            if (control == null || controls.IndexOf(control) >= 0)
                return;
            
            control.Screen = this;
            controls.Add(control);
        }

        /// <summary>
        /// Inserts a control in a position
        /// </summary>
        /// <param name="control"></param>
        protected void InsertControl(IControl control, int pos)
        {
            if(control == null || controls.IndexOf(control) >= 0)
                return;

            control.Screen = this;
            // pos must lie in 0..Count, otherwise List.Insert throws.
            controls.Insert(pos, control);
        }

        /// <summary>
        /// Removes a control
        /// </summary>
        /// <param name="control"></param>
        protected void RemoveControl(IControl control)
        {
            if (control == null || controls.IndexOf(control) < 0)
                return;

            controls.Remove(control);
            // Cleared only after removal, so a control is detached from the list before it loses
            // its screen reference.
            control.Screen = null;
        }

        protected int GetControlCount()
        {
            return controls.Count;
        }

        /// <summary>
        /// Out of range indices return null instead of throwing.
        /// </summary>
        protected IControl GetControl(int n)
        {
            if (n >= 0 && n < controls.Count)
                return controls[n];
            else
                return null;
        }

        protected bool IsControl(IControl control)
        {
            return controls.IndexOf(control) >= 0;
        }

        protected int GetControlIndex(IControl control)
        {
            return controls.IndexOf(control);
        }

        /// <summary>
        /// Callback method for mouse update event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public virtual void OnMouseUpdateEvent(object sender, MouseEventArgs args)
        {
            // The bounds check only applies while active; an inactive screen forwards every mouse
            // event to its controls regardless of position.
            if (active && !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
                control.OnMouseUpdateEvent(sender, args);
        }

        /// <summary>
        /// Callback method for left mouse button pressed event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public virtual void OnLeftMouseButtonPressedEvent(object sender, MouseEventArgs args)
        {
            if (active && !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
                control.OnLeftMouseButtonPressedEvent(sender, args);
        }

        /// <summary>
        /// Callback method for left mouse button released event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public virtual void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (active && !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
                control.OnLeftMouseButtonReleasedEvent(sender, args);
        }

        /// <summary>
        /// Callback method for right mouse button pressed event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public virtual void OnRightMouseButtonPressedEvent(object sender, MouseEventArgs args)
        {
            if (active && !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
                control.OnRightMouseButtonPressedEvent(sender, args);
        }

        /// <summary>
        /// Callback method for right mouse button released event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public virtual void OnRightMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (active && !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
                control.OnRightMouseButtonReleasedEvent(sender, args);
        }

        /// <summary>
        /// Callback method for middle mouse button pressed event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public virtual void OnMiddleMouseButtonPressedEvent(object sender, MouseEventArgs args)
        {
            if (active && !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
                control.OnMiddleMouseButtonPressedEvent(sender, args);
        }

        /// <summary>
        /// Callback method for middle mouse button released event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">mouse event args</param>
        public virtual void OnMiddleMouseButtonReleasedEvent(object sender, MouseEventArgs args)
        {
            if (active && !PosInScreen(args.X, args.Y))
                return;

            foreach (IControl control in controls)
                control.OnMiddleMouseButtonReleasedEvent(sender, args);
        }

        /// <summary>
        /// Callback method for gamepad update event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">gamepad event args</param>
        public virtual void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
        {
            if (!active)
                return;

            // Check if any control is absorbing gamepad events
            bool absorbInput = false;
            int i = 0;
            // Stops at the first control that is absorbing input, such as a list box browsing its
            // items, so screen focus does not move while that control consumes the stick.
            while (i < controls.Count && !absorbInput)
            {
                absorbInput = controls[i].IsAbsorbingGamePadInputs;
                i++;
            }
            if (absorbInput)
            {
                // Resetting the timer means the first direction after the control releases input
                // counts as a new press.
                timePressingGamePadButton = 0f;
                return;
            }

            // Up/down pressed?
            int goUpOrDown = 0;
            // Up gives -1 and down +1 because control order in the list runs top to bottom. The
            // thumbstick needs more than 0.75 deflection so small drift does not move focus.
            if (args.DPadUp || args.leftThumbStick.Y > 0.75f)
            {
                // A move fires only when the timer is at 0: on the first held frame or right after
                // the repeat reset below.
                if (timePressingGamePadButton == 0)
                    goUpOrDown = -1;
                timePressingGamePadButton += args.timeElapsed;
            }
            else if (args.DPadDown || args.leftThumbStick.Y < -0.75f)
            {
                if (timePressingGamePadButton == 0)
                    goUpOrDown = 1;
                timePressingGamePadButton += args.timeElapsed;
            }
            else
                timePressingGamePadButton = 0f;

            // Once held past the repeat time the timer returns to 0, so the next frame fires
            // another move and repeating starts over.
            if (timePressingGamePadButton > timePressingGamePadButtonToRepeat)
                timePressingGamePadButton = 0f;

            if (goUpOrDown != 0 && controls.Count > 0)
            {
                // Which control has focus?
                int focusedControlPos = -1;
                // Takes the first focused control; with none focused the index stays -1, so down
                // starts at 0 and up wraps to the last control.
                for (i = 0; i < controls.Count && focusedControlPos == -1; i++)
                    if (controls[i].Focus)
                        focusedControlPos = i;

                // Find the next control to get focus
                int newFocusControlPos = -1;
                int posToCheckForFocus = focusedControlPos + goUpOrDown;

                // At most Count steps, wrapping at both ends, skipping controls that refuse
                // gamepad focus; if none accept it, focus stays unchanged.
                for (i = 0; newFocusControlPos == -1 && i < controls.Count; i++)
                {
                    if (posToCheckForFocus < 0)
                        posToCheckForFocus = controls.Count - 1;
                    else if (posToCheckForFocus >= controls.Count)
                        posToCheckForFocus = 0;

                    if (controls[posToCheckForFocus].IterateOverItWithTheGamePad)
                        newFocusControlPos = posToCheckForFocus;
                    posToCheckForFocus += goUpOrDown;
                }

                // Every focused control loses focus, not only the one found above, so focus set
                // through mouse or other paths cannot leave two controls focused.
                if ( newFocusControlPos != -1 && newFocusControlPos != focusedControlPos)
                {
                    for (int j = 0; j < controls.Count; j++)
                        if (controls[j].Focus)
                            controls[j].LoseFocus();
                }

                // Called even when the target already has focus, so GainFocus must tolerate
                // repeated calls.
                if (newFocusControlPos != -1)
                    controls[newFocusControlPos].GainFocus();
            }
        }

        /// <summary>
        /// Callback method for gamepad B button released event
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="args">gamepad event args</param>
        public virtual void OnGamePadBButtonReleasedEvent(object sender, GamePadEventArgs args)
        {
        }
    }
}
