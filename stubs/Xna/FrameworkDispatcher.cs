// Stand-in of XNA 3.1's Microsoft.Xna.Framework.FrameworkDispatcher: each Update is one frame,
// 1/60 s of game time, for MediaPlayer, which also raises its state change events here.
using System;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        public static void Update()
        {
            MediaPlayer.Update(TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60));
        }
    }
}
