/*
 * Drives the game through scripted input and checks the screens it reaches: the start screen, each
 * main menu entry and its way back, a single puzzle played until its timer runs out, and the
 * options with what they save. Each test hands a command script to GameRun and reads the frames
 * split out at each look. Where a test needs the game's own state, a lambda runs at a fixed point
 * in the script. Script and ScriptIn turn a mixed list of commands, command sequences and lambdas
 * into one lazily pulled command stream, so each lambda sees the game as the commands before it
 * left it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PuzzleSetupInfo;
using PuzzleWorld;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Start is held for 30 frames before the first look, so the title still showing there
        /// shows that the menu waits for the release, not the press.
        /// </summary>
        [Fact]
        public void TheStartScreenLeavesForTheMainMenuWhenStartIsLetGo()
        {
            string[] frames = GameRun.Frames(GameRun.Play("wait 30;hold Start;wait 30;look;release Start;wait 30;look"));

            Assert.Contains("texture Common/Title ", frames[0]);
            Assert.DoesNotContain("Buttons/en/Exit_", frames[0]);
            Assert.Contains("Buttons/en/Exit_", frames[1]);
        }

        [Fact]
        public void EveryMainMenuButtonAndEveryBackLeadWhereTheMenuStateSendsThem()
        {
            // Main menu buttons by mouse (Story Mode, Single Puzzle, Tutorials, Options at y 180, 288, 396, 504);
            // each screen is left once by its Back button and once by B.
            string[] frames = GameRun.Frames(GameRun.Play("wait 30;press A;wait 30;" +
                "mouse 640 180;wait 5;click;wait 30;look;mouse 384 598;wait 5;click;wait 30;look;" +
                "mouse 640 180;wait 5;click;wait 30;press B;wait 30;look;" +
                "mouse 640 288;wait 5;click;wait 30;look;mouse 310 660;wait 5;click;wait 30;look;" +
                "mouse 640 288;wait 5;click;wait 30;press B;wait 30;look;" +
                "mouse 640 504;wait 5;click;wait 30;look;mouse 310 590;wait 5;click;wait 30;look;" +
                "mouse 640 504;wait 5;click;wait 30;press B;wait 30;look;" +
                "mouse 640 396;wait 5;click;wait 60;look"));

            // The count is checked first, so a run cut short fails on the length and not on a
            // later index.
            Assert.Equal(11, frames.Length);
            Assert.Contains("Backgrounds/StoryModeBackground1280", frames[0]);
            Assert.Contains("Labels/en/SelectContinentLabel", frames[3]);
            Assert.Contains("Labels/en/FXVolumeLabel", frames[6]);
            // Frames 1, 2, 4, 5, 7 and 8 each follow a Back click or a B press; the Exit button
            // there shows the main menu came back.
            foreach (int back in new[] { 1, 2, 4, 5, 7, 8 })
            {
                Assert.Contains("Buttons/en/Exit_", frames[back]);
            }
            // Tutorials leads straight into play: the game background with the tutorial window
            // drawn over it.
            Assert.Contains("Backgrounds/GameBackground1280", frames[9]);
            Assert.Contains("Windows/TutorialBackground", frames[9]);
        }

        [Fact]
        public void SinglePuzzlePlaysThePickedSetupAndEveryPuzzleEndReturnsToThePicker()
        {
            // These are filled in by the lambda once the picked puzzle is on, and asserted only
            // after the whole run returns.
            string played = null;
            bool playing = false;
            PuzzleTimeDifficulty time = PuzzleTimeDifficulty.Normal;
            PuzzlePiecesSize size = PuzzlePiecesSize.Medium;
            string output = Script(
                "press A", "wait 30",
                // The tutorial (its three OK screens), then Start, Back to Menu and Yes.
                "mouse 640 396", "wait 5", "click", "wait 60", "press A", "wait 30", "press A", "wait 30", "press A", "wait 30",
                "press Start", "wait 30", "mouse 640 486", "wait 5", "click", "wait 30", "mouse 448 360", "wait 5", "click", "wait 60",
                "look",
                // The trial lists no nation of America; Africa's Kenia, its Savanna, Very Hard; the size is left at its pick.
                "mouse 250 173", "click", "wait 5", "look",
                PuzzleDriver.PickKeniasFirstPuzzle(2, 0), "look",
                "mouse 1000 660", "wait 5", "click", "wait 60",
                (Action<PuzzleWorldGame>)(game =>
                {
                    playing = game.StateMachine.CurrentState == game.StateMachine.GameState;
                    PuzzleGameSetupInfo setup = game.StateMachine.GameSetupInfo;
                    // IsTutorial is read too, because the tutorial played just before set up a
                    // puzzle of its own; False shows the picked setup replaced it.
                    played = setup.IsTutorial + " " + setup.Nation + " " + setup.PuzzleName;
                    time = setup.TimeDifficulty;
                    size = setup.PuzzleSize;
                }),
                // Start, then the timer runs out (90 s after the start sequence); A shows the lose screen, whose OK leaves.
                "press A", "wait 5700", "press A", "wait 30", "look", "press A", "wait 30", "look");
            string[] frames = GameRun.Frames(output);

            Assert.Contains("Labels/en/SelectContinentLabel", frames[0]);
            // Frame 1 is taken after the first continent row is clicked; Kenia missing there shows
            // the nation list follows the picked continent.
            Assert.DoesNotContain("text \"Kenia\"", frames[1]);
            Assert.Contains("text \"Kenia\"", frames[2]);
            Assert.Contains("text \"Savanna\"", frames[2]);
            // PickKeniasFirstPuzzle(2, 0) clicks the time arrow twice and the size arrow not at
            // all, so time lands two steps past Normal while size keeps Normal Pieces, which the
            // setup holds as Medium.
            Assert.Contains("text \"Very Hard\"", frames[2]);
            Assert.Contains("text \"Normal Pieces\"", frames[2]);
            Assert.True(playing);
            Assert.Equal("False Kenia Savanna", played);
            Assert.Equal(PuzzleTimeDifficulty.VeryHard, time);
            Assert.Equal(PuzzlePiecesSize.Medium, size);
            // The 5700-frame wait is 95 seconds at 60 frames a second, which is past the 90 second
            // timer, so the lose screen is up by frame 3.
            Assert.Contains("Windows/LoseSequenceBackground1280", frames[3]);
            Assert.Contains("Labels/en/SelectContinentLabel", frames[4]);
        }

        [Fact]
        public void OptionsReachTheAudioAndProfileAreSavedByBackAndLoadBack()
        {
            // One fresh storage folder is used by both runs below, so the second run loads what
            // the first one saved.
            string storage = GameRun.NewStorage();
            float fx = -1, music = -1;
            StoryModeDifficultyLevel level = StoryModeDifficultyLevel.Easy;
            // FX slider focused: three left; down, five left on music; down, right on the story difficulty; then Back.
            ScriptIn(storage,
                "press A", "wait 30", "mouse 640 504", "wait 5", "click", "wait 30", "mouse 0 0",
                "press DPadLeft", "wait 10", "press DPadLeft", "wait 10", "press DPadLeft", "wait 10", "press DPadDown", "wait 10",
                "press DPadLeft", "wait 10", "press DPadLeft", "wait 10", "press DPadLeft", "wait 10", "press DPadLeft", "wait 10",
                "press DPadLeft", "wait 10", "press DPadDown", "wait 10", "press DPadRight", "wait 10",
                (Action<PuzzleWorldGame>)(game =>
                {
                    fx = Category("FX");
                    music = Category("Music");
                    level = game.ActiveProfile.DifficultyLevel;
                }),
                "mouse 310 590", "wait 5", "click", "wait 30");

            // Each DPad step moves a slider by a tenth: three steps from full FX give 0.7 and five
            // from full music give 0.5, which the file keeps as 70 and 50.
            Assert.Equal(0.7f, fx, 3);
            Assert.Equal(0.5f, music, 3);
            Assert.Equal(StoryModeDifficultyLevel.Medium, level);
            string options = File.ReadAllText(Path.Combine(storage, "options", "options.xml"));
            Assert.Contains("<MusicVolume>50</MusicVolume>", options);
            Assert.Contains("<FXVolume>70</FXVolume>", options);
            string profile = PuzzleDriver.ProfilePath(storage);
            Assert.Contains("<DifficultyLevel>Medium</DifficultyLevel>", File.ReadAllText(profile));

            // A finished story puzzle, for Restart story mode to clear.
            File.WriteAllText(profile, File.ReadAllText(profile).Replace(
                "<PuzzleName>Savanna</PuzzleName>\n          <BestScore>-1</BestScore>\n          <Available>true</Available>\n          <FinishedInStoryMode>false",
                "<PuzzleName>Savanna</PuzzleName>\n          <BestScore>-1</BestScore>\n          <Available>true</Available>\n          <FinishedInStoryMode>true"));
            // This check stops the later DoesNotContain from passing just because the Replace
            // matched nothing; the search text's line breaks and indents must match the file
            // exactly.
            Assert.Contains("<FinishedInStoryMode>true", File.ReadAllText(profile));
            List<string> seen = new List<string>();
            string output = ScriptIn(storage,
                "press A", "wait 30", "mouse 640 504", "wait 5", "click", "wait 30", "look",
                (Action<PuzzleWorldGame>)(game => seen.Add(Category("FX") + " " + Category("Music") + " " + game.ActiveProfile.DifficultyLevel)),
                // Restart story mode, No; then again, Yes.
                "mouse 640 500", "wait 5", "click", "wait 30", "look", "mouse 832 360", "wait 5", "click", "wait 30",
                (Action<PuzzleWorldGame>)(game => seen.Add(Finished(game).ToString())),
                "mouse 640 500", "wait 5", "click", "wait 30", "mouse 448 360", "wait 5", "click", "wait 30",
                (Action<PuzzleWorldGame>)(game => seen.Add(Finished(game).ToString())),
                // Set Default, then Back.
                "mouse 760 590", "wait 5", "click", "wait 10",
                (Action<PuzzleWorldGame>)(game => seen.Add(Category("FX") + " " + Category("Music") + " " + game.ActiveProfile.DifficultyLevel)),
                "mouse 310 590", "wait 5", "click", "wait 30");
            string[] frames = GameRun.Frames(output);

            // In order: what the options screen loaded, Savanna still finished after No, cleared
            // after Yes, and the defaults 1, 1 and Easy after Set Default.
            Assert.Equal(new[] { "0.7 0.5 Medium", "True", "False", "1 1 Easy" }, seen);
            Assert.Contains("text \"70\"", frames[0]);
            Assert.Contains("text \"50\"", frames[0]);
            Assert.Contains("text \"Medium\"", frames[0]);
            Assert.Contains("restart the story mode?", frames[1]);
            // Back after Set Default saves again, so both files now hold the defaults and no
            // finished story puzzle.
            Assert.Contains("<FXVolume>100</FXVolume>", File.ReadAllText(Path.Combine(storage, "options", "options.xml")));
            Assert.DoesNotContain("<FinishedInStoryMode>true", File.ReadAllText(profile));
            Assert.Contains("<DifficultyLevel>Easy</DifficultyLevel>", File.ReadAllText(profile));
        }

        static float Category(string name)
        {
            // Category volumes run from 0 to 1, so the 70 shown on the options screen reads back
            // here as 0.7.
            return GUI2D.GUIAudioManager.Instance.AudioEngine.GetCategory(name).Volume;
        }

        static bool Finished(PuzzleWorldGame game)
        {
            // Index 0 is the nation's first puzzle, which is Savanna in PickKeniasFirstPuzzle.
            return game.ActiveProfile.GetNationProfile(Nation.Kenia).PuzzlesInfo[0].FinishedInStoryMode;
        }

        static string Script(params object[] steps)
        {
            // No storage folder is chosen; GameRun.Direct gets null.
            return ScriptIn(null, steps);
        }

        /// <summary>
        /// Runs GameRun.Direct over a fixed list: strings are commands, lists of strings are commands in turn, actions
        /// look at the game when reached.
        /// </summary>
        static string ScriptIn(string storage, params object[] steps)
        {
            // Steps is an iterator, so each lambda runs only when Direct asks for the command that
            // follows it.
            return GameRun.Direct(game => Steps(game, steps), storage);
        }

        static IEnumerable<string> Steps(PuzzleWorldGame game, object[] steps)
        {
            foreach (object step in steps)
            {
                // A lambda yields no command, and the loop moves straight on to the next step.
                if (step is Action<PuzzleWorldGame> look)
                {
                    look(game);
                }
                else if (step is string command)
                {
                    yield return command;
                }
                else
                {
                    // Anything else must be a string sequence, such as the one
                    // PickKeniasFirstPuzzle returns; any other type throws InvalidCastException
                    // here.
                    foreach (string line in (IEnumerable<string>)step)
                    {
                        yield return line;
                    }
                }
            }
        }
    }
}
