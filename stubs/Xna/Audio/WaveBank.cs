// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Audio.WaveBank: the wave bank file must exist,
// as in XNA; nothing is read from it.
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            if (!File.Exists(nonStreamingWaveBankFilename))
                throw new FileNotFoundException("The wave bank file was not found.", nonStreamingWaveBankFilename);
        }
    }
}
