// Stand-in of XNA 3.1: GamePad, the state of the four pads. Only PlayerIndex.One is connected; its buttons and
// left stick are what the console commands set (ConsoleInput.cs).
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (playerIndex != PlayerIndex.One)
            {
                return new GamePadState();
            }
            return new GamePadState(true, ConsoleInput.ButtonsDown, ConsoleInput.LeftStick);
        }
    }
}
