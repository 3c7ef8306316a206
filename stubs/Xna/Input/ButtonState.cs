// Stand-in of XNA 3.1: ButtonState, whether a pad or mouse button is down.
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1,
    }
}
