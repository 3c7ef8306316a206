// Stand-in of XNA 3.1: GamePadState and its parts (GamePadButtons, GamePadDPad, GamePadThumbSticks,
// GamePadTriggers), a snapshot of one pad made from the Buttons flags that are down and the left stick.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadState
    {
        readonly bool isConnected;
        readonly Buttons buttons;
        readonly Vector2 leftStick;

        internal GamePadState(bool isConnected, Buttons buttons, Vector2 leftStick)
        {
            this.isConnected = isConnected;
            this.buttons = buttons;
            this.leftStick = leftStick;
        }

        public bool IsConnected
        {
            get { return isConnected; }
        }

        public GamePadButtons Buttons
        {
            get { return new GamePadButtons(buttons); }
        }

        public GamePadDPad DPad
        {
            get { return new GamePadDPad(buttons); }
        }

        public GamePadThumbSticks ThumbSticks
        {
            // The right stick is always zero in this stub, unlike XNA, which reports the pad's
            // right thumbstick position.
            get { return new GamePadThumbSticks(leftStick, Vector2.Zero); }
        }

        public GamePadTriggers Triggers
        {
            get
            {
                // Each trigger reads only 1 or 0 here, taken from the LeftTrigger or RightTrigger
                // button flag, unlike XNA, which gives the trigger's analog travel anywhere from 0
                // to 1.
                return new GamePadTriggers((buttons & Input.Buttons.LeftTrigger) != 0 ? 1f : 0f,
                    (buttons & Input.Buttons.RightTrigger) != 0 ? 1f : 0f);
            }
        }

        public bool IsButtonDown(Buttons button)
        {
            return (buttons & button) == button;
        }

        public bool IsButtonUp(Buttons button)
        {
            return (buttons & button) != button;
        }

        internal static ButtonState StateOf(Buttons down, Buttons button)
        {
            return (down & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadButtons
    {
        readonly Buttons buttons;

        internal GamePadButtons(Buttons buttons)
        {
            this.buttons = buttons;
        }

        public ButtonState A { get { return GamePadState.StateOf(buttons, Input.Buttons.A); } }
        public ButtonState B { get { return GamePadState.StateOf(buttons, Input.Buttons.B); } }
        public ButtonState X { get { return GamePadState.StateOf(buttons, Input.Buttons.X); } }
        public ButtonState Y { get { return GamePadState.StateOf(buttons, Input.Buttons.Y); } }
        public ButtonState Back { get { return GamePadState.StateOf(buttons, Input.Buttons.Back); } }
        public ButtonState Start { get { return GamePadState.StateOf(buttons, Input.Buttons.Start); } }
        public ButtonState LeftShoulder { get { return GamePadState.StateOf(buttons, Input.Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return GamePadState.StateOf(buttons, Input.Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return GamePadState.StateOf(buttons, Input.Buttons.LeftStick); } }
        public ButtonState RightStick { get { return GamePadState.StateOf(buttons, Input.Buttons.RightStick); } }
        public ButtonState BigButton { get { return GamePadState.StateOf(buttons, Input.Buttons.BigButton); } }
    }

    public struct GamePadDPad
    {
        readonly Buttons buttons;

        internal GamePadDPad(Buttons buttons)
        {
            this.buttons = buttons;
        }

        public ButtonState Up { get { return GamePadState.StateOf(buttons, Buttons.DPadUp); } }
        public ButtonState Down { get { return GamePadState.StateOf(buttons, Buttons.DPadDown); } }
        public ButtonState Left { get { return GamePadState.StateOf(buttons, Buttons.DPadLeft); } }
        public ButtonState Right { get { return GamePadState.StateOf(buttons, Buttons.DPadRight); } }
    }

    public struct GamePadThumbSticks
    {
        readonly Vector2 left;
        readonly Vector2 right;

        internal GamePadThumbSticks(Vector2 left, Vector2 right)
        {
            this.left = left;
            this.right = right;
        }

        public Vector2 Left { get { return left; } }
        public Vector2 Right { get { return right; } }
    }

    public struct GamePadTriggers
    {
        readonly float left;
        readonly float right;

        internal GamePadTriggers(float left, float right)
        {
            this.left = left;
            this.right = right;
        }

        public float Left { get { return left; } }
        public float Right { get { return right; } }
    }
}
