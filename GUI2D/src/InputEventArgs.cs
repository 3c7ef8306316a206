/*
 * Plain event-argument classes that carry one mouse, keyboard or gamepad reading as public fields
 * for handlers to read. Mouse and key events also carry the Control, Alt and Shift state.
 */
using System;
using GUI2D;
using Microsoft.Xna.Framework;

namespace GUI2D
{
    public class MouseEventArgs : EventArgs
    {
        public int X;
        public int Y;
        /// <summary>
        /// Same position as X and Y, as a fraction of the input manager's window (0 to 1 across it).
        /// </summary>
        public Vector2 pos;
        public bool leftButton;
        public bool rightButton;
        public bool middleButton;
        public bool controlPressed;
        public bool altPressed;
        public bool shiftPressed;
    }

    public class KeyEventArgs : EventArgs
    {
        public Microsoft.Xna.Framework.Input.Keys key;
        public bool controlPressed;
        public bool altPressed;
        public bool shiftPressed;
    }

    public class GamePadEventArgs : EventArgs
    {
        /// <summary>
        /// The defaults describe an idle pad: disconnected, no buttons down and both triggers at 0.
        /// </summary>
        public bool isConnected = false;
        public float timeElapsed;

        public Vector2 leftThumbStick;
        public Vector2 rightThumbStick;

        public bool AButton = false;
        public bool BButton = false;
        public bool XButton = false;
        public bool YButton = false;

        public bool R3 = false;
        public bool L3 = false;

        public bool startButton = false;
        public bool backButton = false;

        public bool DPadLeft = false;
        public bool DPadRight = false;
        public bool DPadUp = false;
        public bool DPadDown = false;

        public bool leftShoulder = false;
        public bool rightShoulder = false;

        /// <summary>
        /// Triggers are analog values rather than pressed flags.
        /// </summary>
        public float leftTrigger = 0;
        public float rightTrigger = 0;

        public bool bigXboxButton = false;
    }
}
