using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GUI2D
{
    /// <summary>
    /// Polls one controller each frame and turns its raw state into connect, disconnect, per-button
    /// press/release and per-frame update events, and the mouse and keyboard into their own
    /// press/release and update events.
    /// </summary>
    public class InputManager
    {        
        //Here's the public API of the input manager class.
        //Any other framework we intend to use, we'll have to modify this class

        //////////////
        /// FIELDS ///
        //////////////

        protected Rectangle windowSize = new Rectangle(0, 0, 0, 0);
        protected MouseState mouseState;
        protected KeyboardState keyboardState;
        protected bool leftMouseButtonPressed;                    //True if left mouse button is pressed, else false
        protected bool rightMouseButtonPressed;                   //True if right mouse button is pressed, else false
        protected bool middleMouseButtonPressed;                  //True if middle mouse button is held down
        /// <summary>
        /// Tracks the last observed connection state so connect and disconnect events fire only on
        /// a change, not every frame. It starts false, so a pad already plugged in raises the
        /// connected event on the first Update.
        /// </summary>
        protected bool gamePadConnected;
        protected List<Keys> pressedKeys = new List<Keys>();      //List of all the keys that are currently pressed down
        /// <summary>
        /// Null means no earlier snapshot exists, either before the first connected frame or after
        /// a disconnect. While it is null, no press or release events are raised.
        /// </summary>
        protected GamePadEventArgs previousPadState = null;
        /// <summary>
        /// Changing this between frames leaves the previous snapshot and connection flag from the
        /// old player. The first compare after the switch therefore sets edges between two
        /// different controllers.
        /// </summary>
        protected PlayerIndex activePlayerIndex;

        /////////////////
        /// PROPERTIES ///
        /////////////////

        public bool LeftMouseButtonPressed
        {
            // Update writes the mouse button flags each frame; they are the previous state its
            // edges are found against.
            get { return leftMouseButtonPressed; }
            set { leftMouseButtonPressed = value; }
        }
        public bool RightMouseButtonPressed
        {
            get { return rightMouseButtonPressed; }
            set { rightMouseButtonPressed = value; }
        }
        public bool MiddleMouseButtonPressed
        {
            get { return middleMouseButtonPressed; }
            set { middleMouseButtonPressed = value; }
        }
        public Rectangle WindowSize
        {
            get { return windowSize; }
            protected set { windowSize = value; }
        }
        public List<Keys> PressedKeys
        {
            // Hands out the live list, so callers can change the contents even though the setter
            // is protected.
            get { return pressedKeys; }
            protected set { pressedKeys = value; }
        }
        public PlayerIndex ActivePlayerIndex
        {
            get { return activePlayerIndex; }
            set { activePlayerIndex = value; }
        }


        //////////////
        /// EVENTS ///
        //////////////

        #region ___EVENT DEFINITIONS___

        public event OnMouseEvent MouseUpdateEvent;                    //Fires when the mouse is moved or one of its buttons changes
        public event OnMouseEvent LeftMouseButtonPressedEvent;         //Fires when the left mouse button is pressed
        public event OnMouseEvent LeftMouseButtonReleasedEvent;        //Fires when the left mouse button is released
        public event OnMouseEvent RightMouseButtonPressedEvent;        //Fires when the right mouse button is pressed
        public event OnMouseEvent RightMouseButtonReleasedEvent;       //Fires when the right mouse button is released
        public event OnMouseEvent MiddleMouseButtonPressedEvent;       //Fires when the middle mouse button is pressed
        public event OnMouseEvent MiddleMouseButtonReleasedEvent;      //Fires when the middle mouse button is released

        public event OnKeyEvent KeyPressedEvent;                       //Fires when a key is pressed down
        public event OnKeyEvent KeyReleasedEvent;                      //Fires when a key is released after being down

        // BEGIN EVENTS FOR GAMEPAD BUTTON PRESSES //
        public event OnGamePadEvent GamePadUpdateEvent;                   //Fires during every update step when the gamepad is connected
        public event OnGamePadEvent GamePadConnectedEvent;                //Fires when the gamepad transitions from disconnected to connected
        public event OnGamePadEvent GamePadDisconnectedEvent;             //Fires when the gamepad transitions from connected to disconnected

        public event OnGamePadEvent AGamePadButtonPressedEvent;
        public event OnGamePadEvent AGamePadButtonReleasedEvent;
        public event OnGamePadEvent BGamePadButtonPressedEvent;
        public event OnGamePadEvent BGamePadButtonReleasedEvent;
        public event OnGamePadEvent XGamePadButtonPressedEvent;
        public event OnGamePadEvent XGamePadButtonReleasedEvent;
        public event OnGamePadEvent YGamePadButtonPressedEvent;
        public event OnGamePadEvent YGamePadButtonReleasedEvent;
        public event OnGamePadEvent LeftShoulderGamePadButtonPressedEvent;
        public event OnGamePadEvent LeftShoulderGamePadButtonReleasedEvent;
        public event OnGamePadEvent RightShoulderGamePadButtonPressedEvent;
        public event OnGamePadEvent RightShoulderGamePadButtonReleasedEvent;
        public event OnGamePadEvent L3GamePadButtonPressedEvent;
        public event OnGamePadEvent L3GamePadButtonReleasedEvent;
        public event OnGamePadEvent R3GamePadButtonPressedEvent;
        public event OnGamePadEvent R3GamePadButtonReleasedEvent;
        public event OnGamePadEvent StartGamePadButtonPressedEvent;
        public event OnGamePadEvent StartGamePadButtonReleasedEvent;
        public event OnGamePadEvent BackGamePadButtonPressedEvent;
        public event OnGamePadEvent BackGamePadButtonReleasedEvent;

        #endregion


        //////////////////
        /// CONSTRUCTOR //
        //////////////////

        public InputManager(Rectangle size)
        {
            // Mouse positions are given to handlers as fractions of this rectangle too.
            windowSize = size;
        }

        ///////////////
        /// METHODS ///
        ///////////////

        public virtual void Update(float elapsedInSecs)
        {
            //GamePad Update
            #region ___GAMEPAD UPDATE LOGIC___
            GamePadState newState = GamePad.GetState(activePlayerIndex);


            // Both branches only handle the change of state; a pad that stays connected or stays
            // disconnected raises no event here.
            if (gamePadConnected)
            {
                if (!newState.IsConnected) //gamepad was connected, but is now disconnected
                {
                    gamePadConnected = false;

                    if (GamePadDisconnectedEvent != null) //fire disconnected event
                    {
                        // Null is passed instead of args, so handlers of this event must not
                        // dereference them.
                        GamePadDisconnectedEvent(this, null);
                    }
                }
            }
            else //gamepad was not connected, but is now connected
            {
                if (newState.IsConnected)
                {
                    gamePadConnected = true;

                    if (GamePadConnectedEvent != null) //fire connected event
                    {
                        // Null args here too; handlers cannot read the pad state from this event.
                        GamePadConnectedEvent(this, null);
                    }
                }
            }

            // This is checked again, on top of the transition block above, so the frame a pad
            // reconnects still builds a snapshot. Edge detection then starts on the following
            // frame.
            if (newState.IsConnected)
            {
                GamePadEventArgs newPadState = GenerateGamePadArgs(newState, elapsedInSecs);

                // On the first connected frame there is nothing to compare against, so a button
                // already held when the pad connects never raises a Pressed event.
                if (previousPadState != null) //button press change logic
                {
                    // An edge needs opposite states in two consecutive polls. A press and release
                    // that both happen between two Update calls produces no events at all.
                    if (!previousPadState.AButton && newPadState.AButton)
                        if (AGamePadButtonPressedEvent != null) AGamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.AButton && !newPadState.AButton)
                        if (AGamePadButtonReleasedEvent != null) AGamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.BButton && newPadState.BButton)
                        if (BGamePadButtonPressedEvent != null) BGamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.BButton && !newPadState.BButton)
                        if (BGamePadButtonReleasedEvent != null) BGamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.XButton && newPadState.XButton)
                        if (XGamePadButtonPressedEvent != null) XGamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.XButton && !newPadState.XButton)
                        if (XGamePadButtonReleasedEvent != null) XGamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.YButton && newPadState.YButton)
                        if (YGamePadButtonPressedEvent != null) YGamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.YButton && !newPadState.YButton)
                        if (YGamePadButtonReleasedEvent != null) YGamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.leftShoulder && newPadState.leftShoulder)
                        if (LeftShoulderGamePadButtonPressedEvent != null) LeftShoulderGamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.leftShoulder && !newPadState.leftShoulder)
                        if (LeftShoulderGamePadButtonReleasedEvent != null) LeftShoulderGamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.rightShoulder && newPadState.rightShoulder)
                        if (RightShoulderGamePadButtonPressedEvent != null) RightShoulderGamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.rightShoulder && !newPadState.rightShoulder)
                        if (RightShoulderGamePadButtonReleasedEvent != null) RightShoulderGamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.L3 && newPadState.L3)
                        if (L3GamePadButtonPressedEvent != null) L3GamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.L3 && !newPadState.L3)
                        if (L3GamePadButtonReleasedEvent != null) L3GamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.R3 && newPadState.R3)
                        if (R3GamePadButtonPressedEvent != null) R3GamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.R3 && !newPadState.R3)
                        if (R3GamePadButtonReleasedEvent != null) R3GamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.startButton && newPadState.startButton)
                        if (StartGamePadButtonPressedEvent != null) StartGamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.startButton && !newPadState.startButton)
                        if (StartGamePadButtonReleasedEvent != null) StartGamePadButtonReleasedEvent(this, newPadState);

                    if (!previousPadState.backButton && newPadState.backButton)
                        if (BackGamePadButtonPressedEvent != null) BackGamePadButtonPressedEvent(this, newPadState);
                    if (previousPadState.backButton && !newPadState.backButton)
                        if (BackGamePadButtonReleasedEvent != null) BackGamePadButtonReleasedEvent(this, newPadState);
                }

                // This is raised after all press and release events for the frame, and all of them
                // receive the same args object.
                if (GamePadUpdateEvent != null)
                {
                    GamePadUpdateEvent(this, newPadState);
                }

                // This must run after the comparisons above, or every edge test would compare the
                // new state with itself and nothing would fire.
                previousPadState = newPadState;
            }
            else
            {
                // Dropping the snapshot on disconnect means buttons held across a reconnect raise
                // no stale release event.
                previousPadState = null;
            }


            #endregion

            //Mouse and keyboard Update
            #region ___MOUSE AND KEYBOARD UPDATE LOGIC___
            MouseState newMouseState = Mouse.GetState();
            KeyboardState newKeyboardState = Keyboard.GetState();
            MouseEventArgs mouseArgs = GenerateMouseArgs(newMouseState, newKeyboardState);

            // As for the pad, edges are found against the previous Update's state. A button change
            // also raises the update event, so a click without a move reaches the controls that
            // read the buttons there (button pressed look, slider).
            if (newMouseState.X != mouseState.X || newMouseState.Y != mouseState.Y
                || leftMouseButtonPressed != mouseArgs.leftButton
                || rightMouseButtonPressed != mouseArgs.rightButton
                || middleMouseButtonPressed != mouseArgs.middleButton)
                if (MouseUpdateEvent != null) MouseUpdateEvent(this, mouseArgs);

            if (!leftMouseButtonPressed && mouseArgs.leftButton)
                if (LeftMouseButtonPressedEvent != null) LeftMouseButtonPressedEvent(this, mouseArgs);
            if (leftMouseButtonPressed && !mouseArgs.leftButton)
                if (LeftMouseButtonReleasedEvent != null) LeftMouseButtonReleasedEvent(this, mouseArgs);

            if (!rightMouseButtonPressed && mouseArgs.rightButton)
                if (RightMouseButtonPressedEvent != null) RightMouseButtonPressedEvent(this, mouseArgs);
            if (rightMouseButtonPressed && !mouseArgs.rightButton)
                if (RightMouseButtonReleasedEvent != null) RightMouseButtonReleasedEvent(this, mouseArgs);

            if (!middleMouseButtonPressed && mouseArgs.middleButton)
                if (MiddleMouseButtonPressedEvent != null) MiddleMouseButtonPressedEvent(this, mouseArgs);
            if (middleMouseButtonPressed && !mouseArgs.middleButton)
                if (MiddleMouseButtonReleasedEvent != null) MiddleMouseButtonReleasedEvent(this, mouseArgs);

            mouseState = newMouseState;
            leftMouseButtonPressed = mouseArgs.leftButton;
            rightMouseButtonPressed = mouseArgs.rightButton;
            middleMouseButtonPressed = mouseArgs.middleButton;

            List<Keys> newPressedKeys = new List<Keys>(newKeyboardState.GetPressedKeys());
            foreach (Keys key in newPressedKeys)
                if (!pressedKeys.Contains(key))
                    if (KeyPressedEvent != null) KeyPressedEvent(this, GenerateKeyArgs(key, newKeyboardState));
            foreach (Keys key in pressedKeys)
                if (!newPressedKeys.Contains(key))
                    if (KeyReleasedEvent != null) KeyReleasedEvent(this, GenerateKeyArgs(key, newKeyboardState));

            keyboardState = newKeyboardState;
            pressedKeys = newPressedKeys;

            #endregion
        }

        /// <summary>
        /// X and Y are in pixels; pos is the same point as a fraction of windowSize, as the
        /// controls place themselves.
        /// </summary>
        private MouseEventArgs GenerateMouseArgs(MouseState state, KeyboardState keys)
        {
            MouseEventArgs args = new MouseEventArgs();
            args.X = state.X;
            args.Y = state.Y;
            args.pos = new Vector2((float)(state.X - windowSize.X) / windowSize.Width,
                (float)(state.Y - windowSize.Y) / windowSize.Height);

            args.leftButton = (state.LeftButton == ButtonState.Pressed);
            args.rightButton = (state.RightButton == ButtonState.Pressed);
            args.middleButton = (state.MiddleButton == ButtonState.Pressed);

            args.controlPressed = keys.IsKeyDown(Keys.LeftControl) || keys.IsKeyDown(Keys.RightControl);
            args.altPressed = keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt);
            args.shiftPressed = keys.IsKeyDown(Keys.LeftShift) || keys.IsKeyDown(Keys.RightShift);

            return args;
        }

        private KeyEventArgs GenerateKeyArgs(Keys key, KeyboardState keys)
        {
            KeyEventArgs args = new KeyEventArgs();
            args.key = key;
            args.controlPressed = keys.IsKeyDown(Keys.LeftControl) || keys.IsKeyDown(Keys.RightControl);
            args.altPressed = keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt);
            args.shiftPressed = keys.IsKeyDown(Keys.LeftShift) || keys.IsKeyDown(Keys.RightShift);
            return args;
        }




        /// <summary>
        /// Copies the library state into flat fields. D-pad, triggers, thumbsticks and the big
        /// button are filled in but raise no events of their own in Update.
        /// </summary>
        private GamePadEventArgs GenerateGamePadArgs(GamePadState state, float timeElapsed)
        {
            GamePadEventArgs args = new GamePadEventArgs();
            args.isConnected = state.IsConnected;
            // This is the same elapsedInSecs passed to Update, so handlers can scale stick
            // movement by frame time.
            args.timeElapsed = timeElapsed;

            args.leftThumbStick = state.ThumbSticks.Left;
            args.rightThumbStick = state.ThumbSticks.Right;

            args.DPadLeft = (state.DPad.Left == ButtonState.Pressed);
            args.DPadRight = (state.DPad.Right == ButtonState.Pressed);
            args.DPadUp = (state.DPad.Up == ButtonState.Pressed);
            args.DPadDown = (state.DPad.Down == ButtonState.Pressed);

            args.AButton = (state.Buttons.A == ButtonState.Pressed);
            args.BButton = (state.Buttons.B == ButtonState.Pressed);
            args.XButton = (state.Buttons.X == ButtonState.Pressed);
            args.YButton = (state.Buttons.Y == ButtonState.Pressed);

            args.L3 = (state.Buttons.LeftStick == ButtonState.Pressed);
            args.R3 = (state.Buttons.RightStick == ButtonState.Pressed);

            args.backButton = (state.Buttons.Back == ButtonState.Pressed);
            args.startButton = (state.Buttons.Start == ButtonState.Pressed);

            args.leftShoulder = (state.Buttons.LeftShoulder == ButtonState.Pressed);
            args.rightShoulder = (state.Buttons.RightShoulder == ButtonState.Pressed);

            // Trigger values are analog and are passed through unchanged rather than turned into
            // pressed flags.
            args.leftTrigger = state.Triggers.Left;
            args.rightTrigger = state.Triggers.Right;

            args.bigXboxButton = (state.Buttons.BigButton == ButtonState.Pressed);

            return args;
        }


    }
}
