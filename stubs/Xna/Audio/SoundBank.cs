// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Audio.SoundBank: the sound bank file must exist,
// as in XNA; PlayCue plays the named cue silently (a null name throws, as in XNA).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("The sound bank file was not found.", filename);
        }

        public void PlayCue(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
        }
    }
}
