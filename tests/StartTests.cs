/*
 * Runs the whole game through GameRun, either with a script of semicolon-separated steps (wait a
 * number of frames, press a pad button, move or click the mouse, look, quit) or with a callback
 * that picks each next step. A look prints the drawn frame as text, and the tests search that text
 * for asset names and shown strings. Each test works in a fresh storage folder and checks both
 * what is drawn and the files left in storage. Culture and trial mode are process-wide, so the
 * test that changes them restores them in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void PressingAOnTheStartScreenReachesTheMainMenu()
        {
            string storage = GameRun.NewStorage();
            // Waits 30 frames for the start screen, presses A, waits 60 frames for the main menu,
            // then looks once; LastLook takes the final printed frame.
            string frame = GameRun.LastLook(GameRun.Play("wait 30;press A;wait 60;look;quit", storage));

            foreach (string button in new[] { "StoryMode", "SinglePuzzle", "Tutorials", "Options", "Exit" })
            {
                // The trailing "_" matches the button in any of its drawn states, Normal or
                // Focused.
                Assert.Contains("Buttons/en/" + button + "_", frame);
            }
            // Reaching the menu has already signed the player in and written a new profile.
            Assert.True(File.Exists(PuzzleDriver.ProfilePath(storage)));
        }

        [Fact]
        public void OptionsSavedInStorageAreReadOnSignIn()
        {
            string storage = GameRun.NewStorage();
            Directory.CreateDirectory(Path.Combine(storage, "options"));
            // Options prepared as an earlier run would have left them, in the XML layout the game
            // reads.
            File.WriteAllText(Path.Combine(storage, "options", "options.xml"),
                "<PuzzleWorldOptions><MusicVolume>30</MusicVolume><FXVolume>40</FXVolume><FullScreen>false</FullScreen></PuzzleWorldOptions>");
            // -1 marks the values as not yet read, since valid volumes are never negative.
            float music = -1, fx = -1, musicCategory = -1, fxCategory = -1;

            // The callback runs once per step and returns the next step, or null to end the run;
            // the music >= 0 guard reads the values once and then stops.
            GameRun.Direct(game =>
            {
                if (music >= 0)
                {
                    return null;
                }
                music = game.Options.MusicVolume;
                fx = game.Options.FXVolume;
                musicCategory = GUI2D.GUIAudioManager.Instance.AudioEngine.GetCategory("Music").Volume;
                fxCategory = GUI2D.GUIAudioManager.Instance.AudioEngine.GetCategory("FX").Volume;
                return "wait 1";
            }, storage);

            Assert.Equal(30f, music);
            Assert.Equal(40f, fx);
            // A stored music volume of 30 reaches the audio category as 0.3, compared to three
            // decimal places.
            Assert.Equal(0.3f, musicCategory, 3);
            Assert.Equal(0.4f, fxCategory, 3);
        }

        [Fact]
        public void BrokenSavedFilesGiveDefaultOptionsAndANewProfile()
        {
            string storage = GameRun.NewStorage();
            Directory.CreateDirectory(Path.Combine(storage, "options"));
            Directory.CreateDirectory(Path.Combine(storage, "Player1"));
            // The options file is cut off mid-element, so it cannot be parsed.
            File.WriteAllText(Path.Combine(storage, "options", "options.xml"), "<PuzzleWorldOptions><MusicVolume>3");
            string profile = PuzzleDriver.ProfilePath(storage);
            // A profile file that is not XML at all.
            File.WriteAllText(profile, "not a profile");

            // Focus starts on the first menu button and wraps: two DPadUp presses go from
            // StoryMode past Exit to Options, and A opens the options screen.
            string frame = GameRun.LastLook(GameRun.Play("wait 30;press A;wait 60;press DPadUp;wait 10;press DPadUp;wait 10;press A;wait 60;look", storage));

            // The options screen shows both volumes at their default.
            Assert.Equal(2, Regex.Matches(frame, "text \"100\"").Count);
            // The unreadable profile has been overwritten with a new one for Player1.
            Assert.Contains("<Name>Player1</Name>", File.ReadAllText(profile));
        }

        [Fact]
        public void AMissingContentFileBringsUpTheErrorReportAndBackEndsIt()
        {
            string workingDirectory = GameRun.NewStorage();
            // The content is copied into a temporary working directory, so deleting a file there
            // leaves the output folder intact for the other tests.
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "Content"), Path.Combine(workingDirectory, "Content"));
            // The puzzle table is loaded only when a puzzle (here the tutorial) starts.
            File.Delete(Path.Combine(workingDirectory, "Content", "Backgrounds", "GameBackground1280.xnb"));
            string output;
            try
            {
                // Two DPadDown presses from StoryMode focus Tutorials; null storage, and the
                // copied folder is given as the working directory.
                output = GameRun.Play("wait 30;press A;wait 60;press DPadDown;wait 10;press DPadDown;wait 10;press A;wait 60;look;press Back;wait 10;look", null, workingDirectory);
            }
            finally
            {
                // The copy is removed even if the run throws.
                Directory.Delete(workingDirectory, true);
            }

            string frame = GameRun.LastLook(output);
            Assert.Contains("text \"Error report\"", frame);
            Assert.Contains("ContentLoadException: Error loading \"Backgrounds/GameBackground1280\"", frame);
            Assert.Contains("Press back to exit", frame);
            // Back ended the error report before the last look.
            Assert.Single(Regex.Matches(output, "end of frame"));
        }

        [Fact]
        public void ExitAsksYesOrNoAndYesEndsTheGame()
        {
            // The steps are written in two parts, one exit by pad and one by mouse, joined into
            // one script.
            string output = GameRun.Play(
                // Exit by pad: the box opens with No focused; A on No closes it.
                "wait 30;press A;wait 60;press DPadUp;wait 10;press A;wait 30;look;press A;wait 30;look;" +
                // Exit by mouse, then Yes: the game ends, so the last look is never read.
                "mouse 640 612;wait 5;click;wait 30;mouse 448 360;wait 5;click;wait 30;look");

            string[] frames = GameRun.Frames(output);
            Assert.Equal(3, frames.Length);
            // The first frame is taken with the box open, No focused and Yes not.
            Assert.Contains("text \"Are you sure you want to quit?\"", frames[0]);
            Assert.Contains("Buttons/en/Yes_Normal", frames[0]);
            Assert.Contains("Buttons/en/No_Focused", frames[0]);
            // After A on No the question is gone and the main menu's Exit button is drawn again.
            Assert.DoesNotContain("quit?", frames[1]);
            Assert.Contains("Buttons/en/Exit_", frames[1]);
        }

        [Fact]
        public void ASpanishCultureShowsSpanishMenusAndEuropaListsItsNations()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo uiCulture = CultureInfo.CurrentUICulture;
            string frame;
            try
            {
                // Both cultures are set, so the language and any culture-dependent text come out
                // Spanish.
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
                // The trial lists Africa's nations only.
                Guide.SimulateTrialMode = false;
                // Single puzzle opens with the continent list focused: A browses, three down is Europa, A picks it.
                frame = GameRun.LastLook(GameRun.Play("wait 30;press A;wait 60;press DPadDown;wait 10;press A;wait 60;" +
                    "press A;wait 10;press DPadDown;wait 10;press DPadDown;wait 10;press DPadDown;wait 10;press A;wait 10;look"));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }

            Assert.Contains("Labels/es/SelectContinentLabel", frame);
            Assert.Contains("Buttons/es/Back_Normal", frame);
            // No asset from the English folders is drawn anywhere in the frame.
            Assert.DoesNotContain("/en/", frame);
            Assert.Contains("text \"Piezas Normales\"", frame);
            Assert.Contains("text \"Europa\"", frame);
            // Only the nations with puzzle pictures are listed.
            foreach (string nation in new[] { "Espana", "Francia", "Italia" })
            {
                Assert.Contains("text \"" + nation + "\"", frame);
            }
            // A nation of Europe with no puzzle folder is not listed, and neither is an African
            // nation.
            Assert.DoesNotContain("Reino Unido", frame);
            Assert.DoesNotContain("Kenia", frame);
        }

        /// <summary>GameRun.Play with another working directory than the output folder.</summary>

        static void CopyFolder(string from, string to)
        {
            // Every subfolder is created first so each File.Copy below has its target folder; the
            // new path swaps the source prefix for the target one by string replacement.
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dir.Replace(from, to));
            }
            // Also creates the root, which the loop above skips when the source has no subfolders.
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(from, to));
            }
        }
    }
}
