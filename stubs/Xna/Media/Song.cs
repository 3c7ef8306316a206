// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Media.Song: a name and a duration, made by the
// content reader from the song's .xnb; MediaPlayer plays it silently for that duration.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Song : IDisposable
    {
        internal Song(string name, TimeSpan duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        public TimeSpan Duration { get; private set; }

        public void Dispose()
        {
        }
    }
}
