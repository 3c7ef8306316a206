// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Media.MediaPlayer: plays a song silently for its
// duration of game time. FrameworkDispatcher.Update advances it by 1/60 s; at the song's end it
// stops, or starts over when repeating. As in XNA, MediaStateChanged is raised from
// FrameworkDispatcher.Update, once for the state changes since the previous call.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
        static Song song;
        static TimeSpan playPosition;
        static MediaState state = MediaState.Stopped;
        static bool stateChanged;

        public static event EventHandler MediaStateChanged;

        public static float Volume { get; set; } = 1.0f;

        public static bool IsMuted { get; set; }

        public static bool IsRepeating { get; set; }

        public static bool IsShuffled { get; set; }

        public static bool IsVisualizationEnabled { get; set; }

        public static MediaState State
        {
            get { return state; }
        }

        public static void Play(Song song)
        {
            MediaPlayer.song = song;
            playPosition = TimeSpan.Zero;
            SetState(MediaState.Playing);
        }

        public static void Stop()
        {
            playPosition = TimeSpan.Zero;
            SetState(MediaState.Stopped);
        }

        static void SetState(MediaState newState)
        {
            if (state != newState)
            {
                state = newState;
                stateChanged = true;
            }
        }

        internal static void Update(TimeSpan elapsed)
        {
            if (state == MediaState.Playing)
            {
                playPosition += elapsed;
                if (playPosition >= song.Duration)
                {
                    if (IsRepeating)
                        playPosition = TimeSpan.Zero;
                    else
                        Stop();
                }
            }

            if (stateChanged)
            {
                stateChanged = false;
                if (MediaStateChanged != null)
                    MediaStateChanged(null, EventArgs.Empty);
            }
        }
    }
}
