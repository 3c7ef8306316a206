/*
 * Keeps a single GUIAudioManager, built from the audio engine, wave bank and sound bank names
 * passed on to AudioManager, and reached through Instance. Create builds it only when none exists,
 * so later calls with other names are ignored. Destroy only drops the static reference, after
 * which Instance is null until Create runs again.
 */
using Audio;

namespace GUI2D
{
    public class GUIAudioManager : AudioManager
    {
        public static GUIAudioManager Instance
        {
            get { return instance; }
        }

        #region Constructor
        private GUIAudioManager(string audioEngineStr, string waveBankStr, string soundBankStr)
            : base(audioEngineStr, waveBankStr, soundBankStr)
        {
            instance = this;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the singleton
        /// </summary>
        public static void Create(string audioEngine, string waveBank, string soundBank)
        {
            if (instance == null)
                instance = new GUIAudioManager(audioEngine, waveBank, soundBank);
        }

        /// <summary>
        /// Destroys the singleton by setting it to null
        /// </summary>
        public static void Destroy()
        {
            instance = null;
        }
        #endregion

        #region Data
        private static GUIAudioManager instance;
        #endregion
    }
}
