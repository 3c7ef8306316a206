// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Audio.AudioCategory: a handle on one category of
// its AudioEngine whose volume is kept by name, so every handle of that name shares it.
// Volume is not in XNA; it lets a test read what the game set.
namespace Microsoft.Xna.Framework.Audio
{
    public struct AudioCategory
    {
        readonly AudioEngine engine;
        readonly string name;

        internal AudioCategory(AudioEngine engine, string name)
        {
            this.engine = engine;
            this.name = name;
        }

        public float Volume
        {
            get { return engine.categoryVolumes[name]; }
        }

        public void SetVolume(float volume)
        {
            engine.categoryVolumes[name] = volume;
        }
    }
}
