// Stand-in of XNA 3.1: Mouse and MouseState, the pointer in window pixels and its buttons, as the console
// commands mouse, click and rclick set them.
namespace Microsoft.Xna.Framework.Input
{
    public static class Mouse
    {
        public static MouseState GetState()
        {
            return new MouseState(ConsoleInput.MouseX, ConsoleInput.MouseY,
                ConsoleInput.LeftClick ? ButtonState.Pressed : ButtonState.Released,
                ConsoleInput.RightClick ? ButtonState.Pressed : ButtonState.Released);
        }
    }

    public struct MouseState
    {
        readonly int x;
        readonly int y;
        readonly ButtonState leftButton;
        readonly ButtonState rightButton;

        internal MouseState(int x, int y, ButtonState leftButton, ButtonState rightButton)
        {
            this.x = x;
            this.y = y;
            this.leftButton = leftButton;
            this.rightButton = rightButton;
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public ButtonState LeftButton { get { return leftButton; } }
        public ButtonState RightButton { get { return rightButton; } }
        /// <summary>
        /// This stub always gives a released middle button and wheel value 0; XNA reports the real
        /// button and accumulated wheel.
        /// </summary>
        public ButtonState MiddleButton { get { return ButtonState.Released; } }
        public int ScrollWheelValue { get { return 0; } }
    }
}
