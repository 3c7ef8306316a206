// Stand-in of XNA 3.1: Buttons, the pad's buttons as flags (XNA 3.1 values), named by the console commands
// press/hold/release and asked by GamePadState.IsButtonDown.
using System;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftStick = 64,
        RightStick = 128,
        LeftShoulder = 256,
        RightShoulder = 512,
        BigButton = 2048,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
        RightTrigger = 4194304,
        LeftTrigger = 8388608,
    }
}
