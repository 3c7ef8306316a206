using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

using System.Collections.Generic;

namespace Audio
{
    /// <summary>
    /// Manager class for handling all audio-related tasks
    /// </summary>
    public class AudioManager
    {
        #region Data Members
        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;

        float musicVolume = 1.0f;

        List<Song> songs = new List<Song>();
        int currentlyPlayingSongIndex = -1;
        #endregion

        #region Properties

        /// <summary>
        /// Get the audio engine instance (if any needs to be accessed directly)
        /// </summary>
        public AudioEngine AudioEngine
        {
            get { return audioEngine; }
        }
        /// <summary>
        /// Get the wave bank instance (if any needs to be accessed directly)
        /// </summary>
        public WaveBank WaveBank
        {
            get { return waveBank; }
        }
        /// <summary>
        /// Get the sound bank instance (if any needs to be accessed directly)
        /// </summary>
        public SoundBank SoundBank
        {
            get { return soundBank; }
        }

        /// <summary>
        /// Get the list of songs
        /// </summary>
        public List<Song> Songs
        {
            get { return songs; }
        }
        /// <summary>
        /// Set/get currently playing song (in songs list range)
        /// 
        /// Any negative value is stored as -1
        /// </summary>
        public int CurrentlyPlayingSongIndex
        {
            get { return currentlyPlayingSongIndex; }
            set
            {
                // Any negative value becomes -1, which PlayCurrentSong treats as out of range and
                // answers by stopping.
                if (value < 0)
                    currentlyPlayingSongIndex = -1;
                else
                    currentlyPlayingSongIndex = value % songs.Count;  // handle wrap-around
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Constructs the instance and associates the audio engine, wave bank and sound bank, so these don't 
        /// have to be explicitly handled later.
        /// </summary>
        /// <param name="audioEngineStr">The audio engine settings file</param>
        /// <param name="waveBankStr">The wave bank file</param>
        /// <param name="soundBankStr">The sound bank file</param>
        public AudioManager(string audioEngineStr, string waveBankStr, string soundBankStr)
        {
            audioEngine = new AudioEngine(audioEngineStr);
            waveBank = new WaveBank(audioEngine, waveBankStr);
            soundBank = new SoundBank(audioEngine, soundBankStr);
        }
        #endregion


        /// <summary>
        /// Load the music assets
        /// </summary>
        /// <param name="content"></param>
        public void LoadContent(ContentManager content)
        {
            Song song = content.Load<Song>("Audio/Music/DD Groove");
            songs.Add(song);
            song = content.Load<Song>("Audio/Music/Whimsy Groove");
            songs.Add(song);
            song = content.Load<Song>("Audio/Music/Dirt Rhodes");
            songs.Add(song);
            song = content.Load<Song>("Audio/Music/Sovereign");
            songs.Add(song);

            // The index is set before StartMusic because PlayCurrentSong reads it to pick the
            // first track.
            currentlyPlayingSongIndex = 0;
            StartMusic();

            // Registered after the first song starts. Each call adds another handler, so calling
            // LoadContent twice would advance tracks twice per stop.
            RegisterCallbacks(true);
        }

        /// <summary>
        /// Unload the music assets
        /// </summary>
        /// <param name="content"></param>
        public void UnloadContent(ContentManager content)
        {
            RegisterCallbacks(false);

            // Quickly stop song playback, forcing the MediaPlayer to release all holds on songs
            MediaPlayer.Stop();

            // Songs are disposed only after MediaPlayer.Stop, so none is disposed while still
            // playing.
            for (int i = 0; i < songs.Count; i++)
            {
                songs[i].Dispose();
                songs[i] = null;
            }
            // After this the instance cannot play music again; StartMusic and SetMusicVolume would
            // fail on the null list.
            songs = null;
        }

        /// <summary>
        /// Register our song end callback event so we may advance to the next track.
        /// </summary>
        /// <param name="register">Boolean - true = register</param>
        private void RegisterCallbacks(bool register)
        {
            // false unsubscribes, so an unloaded manager no longer follows the player.
            if (register)
                MediaPlayer.MediaStateChanged += new System.EventHandler(OnMediaStateChanged);
            else
                MediaPlayer.MediaStateChanged -= new System.EventHandler(OnMediaStateChanged);
        }

        /// <summary>
        /// Update any audio tasks that need to continue in between cues
        /// </summary>
        public void Update(float elapsedInSecs)
        {            
            // Must be called every frame so the engine can process cues and apply category volume
            // changes.
            audioEngine.Update();
        }

        /// <summary>
        /// Play audio cue by name
        /// </summary>
        public void PlayCue(string name)
        {
            soundBank.PlayCue(name);
        }

        /// <summary>
        /// Set the volume of sound fx
        /// </summary>
        /// <param name="volume"></param>
        public void SetFXVolume(float volume)
        {
            volume = MathHelper.Clamp(volume, 0.0f, 1.0f);
            // The category name must match one defined in the engine settings file.
            audioEngine.GetCategory("FX").SetVolume(volume);
        }

        /// <summary>
        /// Set the volume of the music
        /// </summary>
        public void SetMusicVolume(float volume)
        {
            volume = MathHelper.Clamp(volume, 0.0f, 1.0f);
            audioEngine.GetCategory("Music").SetVolume(volume);

            // Kept as well as set on MediaPlayer because StartMusic restores the player volume
            // from it and the end-of-track handler checks it.
            musicVolume = volume;
            MediaPlayer.Volume = volume;
            // A stopped player with volume back above zero starts the current song again, since a
            // stop at zero volume left the playlist halted.
            if ((musicVolume > 0) && (MediaPlayer.State == MediaState.Stopped))
            {
                // If song was muted previously, play current song
                PlayCurrentSong();
            }
        }

        /// <summary>
        /// Initiate playing the music
        /// </summary>
        public void StartMusic()
        {
            if (songs.Count == 0)
            {
                return;  // bail early
            }

            
            MediaPlayer.Volume = musicVolume;
            // Repeat and shuffle stay off so the player stops at the end of each track and the
            // handler chooses the next one in list order.
            MediaPlayer.IsRepeating = false;
            MediaPlayer.IsShuffled = false;
            MediaPlayer.IsMuted = false;
            // disable visualization for efficiency
            MediaPlayer.IsVisualizationEnabled = false;

            // start playing currentlyPlayingSongIndex
            PlayCurrentSong();
        }

        /// <summary>
        /// Initiate playing the next song in the music, if any
        /// </summary>
        public void PlayNextSong()
        {
            // Stopping alone is enough: the resulting state change reaches OnMediaStateChanged,
            // which moves the index on and starts the next track.
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Play the current song in the list
        /// </summary>
        private void PlayCurrentSong()
        {
            // An index outside the list stops the player instead of throwing, which also raises a
            // state change.
            if ((currentlyPlayingSongIndex >= 0) && (currentlyPlayingSongIndex < songs.Count))
            {
                Song thisSong = songs[currentlyPlayingSongIndex];
                MediaPlayer.Play(thisSong);
            }
            else
            {
                MediaPlayer.Stop();
            }
        }

        /// <summary>
        /// Handler for song termination, to play the next song
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMediaStateChanged(object sender, System.EventArgs e)
        {
            // Any stop advances the playlist, whether the track ended or PlayNextSong stopped it.
            // Zero music volume leaves it stopped, and songs is null after UnloadContent, so a
            // late event must not touch the list.
            if ((MediaPlayer.State == MediaState.Stopped) && (musicVolume > 0) && (songs != null) && (songs.Count > 0))
            {
                // Wraps to the start after the last track: with four songs, index 3 becomes (3 +
                // 1) % 4 = 0, so the playlist loops.
                currentlyPlayingSongIndex = (currentlyPlayingSongIndex + 1) % songs.Count;

                PlayCurrentSong();
            }
        }
    }
}
