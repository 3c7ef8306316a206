// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Media.MediaState: the state of MediaPlayer.
namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState
    {
        Stopped,
        Playing,
        Paused
    }
}
