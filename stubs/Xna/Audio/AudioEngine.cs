// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Audio.AudioEngine: opens the XACT settings file
// (which must exist, as in XNA) and keeps each category's volume by name. Plays nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine
    {
        internal readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

        public AudioEngine(string settingsFile)
        {
            if (!File.Exists(settingsFile))
                throw new FileNotFoundException("The audio engine settings file was not found.", settingsFile);
        }

        public void Update()
        {
        }

        public AudioCategory GetCategory(string name)
        {
            if (!categoryVolumes.ContainsKey(name))
                categoryVolumes[name] = 1.0f;
            return new AudioCategory(this, name);
        }
    }
}
