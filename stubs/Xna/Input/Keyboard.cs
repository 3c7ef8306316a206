// Stand-in of XNA 3.1: Keyboard and KeyboardState, the keys down this frame, as the console command key sets them.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            return new KeyboardState(ConsoleInput.KeysDown);
        }
    }

    public struct KeyboardState
    {
        readonly Keys[] keys;

        internal KeyboardState(Keys[] keys)
        {
            this.keys = keys;
        }

        public bool IsKeyDown(Keys key)
        {
            return keys != null && Array.IndexOf(keys, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }

        public Keys[] GetPressedKeys()
        {
            return keys == null ? new Keys[0] : (Keys[])keys.Clone();
        }
    }
}
