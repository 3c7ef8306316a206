/*
 * Checks the audio manager built the way the program builds it. The first test checks that the
 * wave and sound banks load and a cue plays. It also checks that option volumes on a 0 to 100
 * scale reach the FX and Music categories and the media player as 0 to 1 values. The second test
 * drives the playlist frame by frame through a song ending, skips, the wrap after the last song,
 * and a halt at zero music volume. It unloads and destroys the singleton in finally so the next
 * test starts fresh.
 */
using GUI2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using PuzzleSetupInfo;
using Xunit;

namespace Tests
{
    public class AudioTests
    {
        [Fact]
        public void TheXactFilesOpenCuesPlayAndTheCategoryVolumesFollowTheOptions()
        {
            GUIAudioManager audio = PuzzleDriver.CreateAudioAsTheProgramDoes();
            Assert.NotNull(audio.WaveBank);
            Assert.NotNull(audio.SoundBank);
            audio.PlayCue(GUIDefaultSounds.ButtonPressCue);

            // The options run 0 to 100; the categories 0 to 1, clamped.
            PuzzleWorldOptions options = PuzzleWorldOptions.LoadFromFile(null);
            options.FXVolume = 30;
            // 150 / 100 = 1.5, which is clamped to 1.0 in the assert below.
            options.MusicVolume = 150;
            Assert.Equal(0.3f, audio.AudioEngine.GetCategory("FX").Volume, 4);
            Assert.Equal(1.0f, audio.AudioEngine.GetCategory("Music").Volume, 4);
            options.MusicVolume = 40;
            Assert.Equal(0.4f, audio.AudioEngine.GetCategory("Music").Volume, 4);
            // The music option also sets MediaPlayer.Volume, besides the XACT category.
            Assert.Equal(0.4f, MediaPlayer.Volume, 4);
        }

        [Fact]
        public void ThePlaylistMovesToTheNextSongWhenOneStops()
        {
            GUIAudioManager audio = PuzzleDriver.CreateAudioAsTheProgramDoes();
            ContentManager content = new ContentManager(null, "Content");
            try
            {
                audio.SetMusicVolume(1.0f);
                audio.LoadContent(content);
                Assert.Equal(0, audio.CurrentlyPlayingSongIndex);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                // Each FrameworkDispatcher.Update is a frame; the first song ends after its duration.
                int frames = 0;
                // The cap of 60 * 600 frames is ten minutes at 60 frames a second, so a playlist
                // that never advances fails the assert below rather than looping forever.
                while (audio.CurrentlyPlayingSongIndex == 0 && frames < 60 * 600)
                {
                    FrameworkDispatcher.Update();
                    frames++;
                }
                Assert.Equal(1, audio.CurrentlyPlayingSongIndex);
                // The switch comes within one frame of the song's length at 60 frames a second: a
                // 120-second song switches after 7199 to 7201 frames.
                Assert.InRange(frames, (int)(audio.Songs[0].Duration.TotalSeconds * 60) - 1, (int)(audio.Songs[0].Duration.TotalSeconds * 60) + 1);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                // Skipping a song stops it and the next starts; after the last comes the first.
                audio.PlayNextSong();
                // Each skip gets an Update to start the next song. The index goes 1, 2, 3, then
                // wraps to 0, so the playlist holds four songs.
                FrameworkDispatcher.Update();
                audio.PlayNextSong();
                FrameworkDispatcher.Update();
                Assert.Equal(3, audio.CurrentlyPlayingSongIndex);
                audio.PlayNextSong();
                FrameworkDispatcher.Update();
                Assert.Equal(0, audio.CurrentlyPlayingSongIndex);

                // At volume 0 a stop halts the playlist; volume back up plays the current song again.
                audio.SetMusicVolume(0.0f);
                audio.PlayNextSong();
                FrameworkDispatcher.Update();
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                // The halted playlist stays on song 0 instead of moving on.
                Assert.Equal(0, audio.CurrentlyPlayingSongIndex);
                audio.SetMusicVolume(0.5f);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal(0, audio.CurrentlyPlayingSongIndex);
            }
            finally
            {
                // Unloading here stops the song-changing handler even if an assert failed. Destroy
                // then clears the singleton.
                audio.UnloadContent(content);
                FrameworkDispatcher.Update();
                GUIAudioManager.Destroy();
            }
        }
    }
}
