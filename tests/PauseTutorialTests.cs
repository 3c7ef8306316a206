/*
 * Tests the pause menu inside a single puzzle and the tutorial that starts from the main menu. The
 * pause tests script the pad into a running Kenia puzzle and read the timer from the printed
 * frames and the saved options file. One of them also fetches the game state's private menus by
 * reflection to count the events they raise. TutorialPlayer instead chooses each command from the
 * live game state: it reads each tutorial text from the last drawn frame and clicks OK, grabs,
 * turns and drops pieces by mouse, and fires a helper when the step calls for one. This lets the
 * tutorial's steps be checked in order until the game returns to the puzzle picker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PuzzleGame;
using PuzzleWorld;
using Xunit;

namespace Tests
{
    public class PauseTutorialTests
    {
        // Main menu, Single Puzzle, Africa, its first nation and puzzle, Play, A past the start sequence.
        static readonly string ToSinglePuzzle = string.Join(";", PuzzleDriver.StartSinglePuzzle()) + ";press A;wait 150";

        static string Timer(string frame)
        {
            // Keeps the text lines drawn at either of two fixed screen positions and joins them,
            // so two frames compare as one string; the result is empty when neither is drawn, for
            // example a frame whose only text is elsewhere.
            return string.Join(" ", frame.Split('\n').Where(line => line.StartsWith("text \"") && (line.EndsWith(" 323,92") || line.EndsWith(" 367,94"))));
        }

        [Fact]
        public void StartPausesAndTheInGameMenuResumesSetsOptionsAndQuits()
        {
            string storage = GameRun.NewStorage();
            string[] frames = GameRun.Frames(GameRun.Play(ToSinglePuzzle
                + ";press Start;wait 10;look;wait 60;look"
                + ";press A;wait 60;look"
                // Options: FX one step down, music two, Set Default, then FX one step down again and Back.
                + ";press Start;wait 10;press DPadDown;wait 5;press A;wait 10"
                + ";press DPadLeft;wait 5;press DPadDown;wait 5;press DPadLeft;wait 5;press DPadLeft;wait 5;look"
                + ";press DPadDown;wait 5;press DPadRight;wait 5;press A;wait 5;look"
                + ";press DPadUp;wait 5;press DPadUp;wait 5;press DPadLeft;wait 5"
                + ";press DPadDown;wait 5;press DPadDown;wait 5;press A;wait 10;look"
                // Back to Menu: No stays, Yes leaves for the puzzle picker.
                + ";press DPadDown;wait 5;press DPadDown;wait 5;press A;wait 10;press A;wait 10;look"
                + ";press A;wait 10;press DPadLeft;wait 5;press A;wait 100;look;quit", storage));

            Assert.Contains("Buttons/en/Resume_Focused", frames[0]);
            Assert.Contains("Buttons/en/BackToMenu_Normal", frames[0]);
            Assert.NotEqual("", Timer(frames[0]));
            // Frame 1 is taken 60 frames after frame 0 with the menu still open; an unchanged
            // timer means the pause stopped it.
            Assert.Equal(Timer(frames[0]), Timer(frames[1]));
            Assert.DoesNotContain("Resume_", frames[2]);
            // After Resume the menu is gone and the timer has moved on.
            Assert.NotEqual(Timer(frames[1]), Timer(frames[2]));

            // Options open with FX focused: one step left takes it from 100 to 90, and two steps
            // left on music give 80; 931,180 and 931,288 are where the two values are drawn.
            Assert.Contains("text \"90\" 931,180", frames[3]);
            Assert.Contains("text \"80\" 931,288", frames[3]);
            Assert.Contains("text \"100\" 931,180", frames[4]);
            Assert.Contains("text \"100\" 931,288", frames[4]);
            // FX is lowered once more after Set Default and Back saves, so the file holds 90 and
            // 100 and the audio engine's FX reads 0.9.
            Assert.Contains("Buttons/en/Resume_", frames[5]);
            string saved = File.ReadAllText(Path.Combine(storage, "options", "options.xml"));
            Assert.Contains("<FXVolume>90</FXVolume>", saved);
            Assert.Contains("<MusicVolume>100</MusicVolume>", saved);
            Assert.Equal(0.9f, GUI2D.GUIAudioManager.Instance.AudioEngine.GetCategory("FX").Volume, 3);

            // The first A on Back to Menu opens the question and the second answers No, which
            // closes it and leaves the game menu open; DPadLeft then moves to Yes for the second
            // try.
            Assert.Contains("Buttons/en/BackToMenu_", frames[6]);
            Assert.DoesNotContain("MessageBoxBackground", frames[6]);
            Assert.Contains("Labels/en/SelectContinentLabel", frames[7]);
            Assert.DoesNotContain("Buttons/en/Resume_", frames[7]);
        }

        [Fact]
        public void BInTheInGameMenusResumesAndLeavesOptionsOnce()
        {
            string storage = GameRun.NewStorage();
            int resumes = 0, backs = 0;
            // This is set only when the script gets past the pause, so a run that ends early fails
            // here instead of leaving both counts at zero.
            bool hooked = false;
            GameRun.Direct(game => Play(game), storage);

            // This local iterator runs its code between yields only after Direct has played the
            // commands before them, so the menus are fetched while the game is paused.
            IEnumerable<string> Play(PuzzleWorldGame game)
            {
                foreach (string command in (ToSinglePuzzle + ";press Start;wait 10").Split(';'))
                {
                    yield return command;
                }
                // The menus are the game state's own; the test only listens to what they raise.
                GameMenuScreen menu = PuzzleDriver.Private<GameMenuScreen>(game.StateMachine.GameState, "gameMenuScreen");
                GameMenuOptionsScreen options = PuzzleDriver.Private<GameMenuOptionsScreen>(game.StateMachine.GameState, "gameOptionsScreen");
                // An active menu here confirms Start paused the game before the handlers are
                // attached.
                Assert.True(menu.Active);
                menu.ResumeGameEvent += (sender, args) => resumes++;
                options.BackToGameMenuEvent += (sender, args) => backs++;
                hooked = true;
                // B on the pause menu resumes; then Start pauses again, DPadDown and A open
                // Options, and B there goes back to the pause menu.
                foreach (string command in "press B;wait 10;press Start;wait 10;press DPadDown;wait 5;press A;wait 10;press B;wait 10".Split(';'))
                {
                    yield return command;
                }
            }

            Assert.True(hooked);
            Assert.Equal(1, resumes);
            // Exactly one of each: the B that leaves Options counts as one Back and does not raise
            // a second resume.
            Assert.Equal(1, backs);
            // Leaving Options by B writes the options file as Back does.
            Assert.True(File.Exists(Path.Combine(storage, "options", "options.xml")));
        }

        /// <summary>
        /// Plays the tutorial from the main menu: OK on each tutorial screen, and in play it picks the
        /// focused piece with the mouse, turns it with right clicks and drops it on its own cell; on a
        /// helper step it first uses that helper with LB and X, B or Y, unless retries are still wanted.
        /// </summary>
        class TutorialPlayer
        {
            /// <summary>
            /// These opening commands leave the start screen and take two DPadDown steps to
            /// Tutorials before A; Next hands them out before deciding anything itself.
            /// </summary>
            readonly Queue<string> commands = new Queue<string>(
                "wait 30;press A;wait 60;press DPadDown;wait 10;press DPadDown;wait 10;press A;wait 30".Split(';'));
            /// <summary>
            /// Holds each tutorial text in the order it was shown; a step shown again is added
            /// again.
            /// </summary>
            public readonly List<string> Screens = new List<string>();
            /// <summary>
            /// The number of Rotation helper screens to get through by placing a piece plainly
            /// before the helper is used; 0 uses the helper on the first one.
            /// </summary>
            public int RotationRetries;
            /// <summary>
            /// Counts the decisions made once the queue is empty; past 2000, Next gives up with
            /// null.
            /// </summary>
            int moves;
            public bool WinSeen;
            public bool BackInMenu;
            public string MenuFrame;
            /// <summary>
            /// The mouse point where the moving piece was picked up, kept so the piece can be
            /// dropped with the same offset.
            /// </summary>
            Point grab;

            static string TutorialText()
            {
                IList<string> frame = SpriteBatch.LastFrame;
                // Only text drawn after the full-screen tutorial background counts, and the first
                // such line is taken as the window's text; with no background this frame, the
                // result is null.
                int background = frame.IndexOf("texture Windows/TutorialBackground 0,0 1280x720");
                string text = background < 0 ? null : frame.Skip(background).FirstOrDefault(line => line.StartsWith("text \""));
                // Substring(6) skips the text prefix and its opening quote, and the text ends at
                // the last quote, so text "Hello! Welcome" 20,40 gives Hello! Welcome.
                return text == null ? null : text.Substring(6, text.LastIndexOf('"') - 6);
            }

            /// <summary>
            /// Queues a sequence and returns its first command; because Next empties the queue
            /// before deciding, the rest go out in order before any new decision.
            /// </summary>
            string Then(string sequence)
            {
                foreach (string command in sequence.Split(';'))
                {
                    commands.Enqueue(command);
                }
                return commands.Dequeue();
            }

            public string Next(PuzzleWorldGame game)
            {
                if (commands.Count > 0)
                {
                    return commands.Dequeue();
                }
                if (++moves > 2000)
                {
                    return null;
                }
                PuzzleGameState state = game.StateMachine.GameState;
                // Outside the game state, before any tutorial screen, this is the menu on the way
                // in, so it only waits. After the tutorial, the first call sets BackInMenu and
                // waits 30 frames, and the next call records the menu frame and returns null.
                if (game.StateMachine.CurrentState != state)
                {
                    if (Screens.Count == 0 || BackInMenu)
                    {
                        MenuFrame = PuzzleDriver.Frame();
                        return BackInMenu ? null : "wait 1";
                    }
                    BackInMenu = true;
                    return "wait 30";
                }
                // The player assumes the running puzzle is the tutorial puzzle; any other puzzle
                // throws InvalidCastException on this cast.
                PuzzleTutorial puzzle = (PuzzleTutorial)state.Puzzle;
                // A win sequence ends the run at once, and the tests assert that it never shows.
                if (state.Substate == EPuzzleGameSubstate.WinSequence)
                {
                    WinSeen = true;
                    return null;
                }
                if (state.Substate == EPuzzleGameSubstate.TutorialScreen)
                {
                    string text = TutorialText();
                    // The substate can change before its window is drawn, so the player waits a
                    // frame and reads again.
                    if (text == null)
                    {
                        return "wait 1";
                    }
                    Screens.Add(text);
                    // OK acts when A is let go, and the text is read from the frame drawn last: two frames more before the next look.
                    return Then("press A;wait 2");
                }
                if (puzzle.Paused)
                {
                    return "wait 1";
                }
                PuzzlePiece moving = puzzle.MovingPiece;
                if (moving == null)
                {
                    // The last screen read tells which step is on.
                    string step = Screens[Screens.Count - 1];
                    int rotationScreens = Screens.Count(s => s.StartsWith("Rotation helper"));
                    // With RotationRetries 24, the first 24 Rotation helper screens are answered
                    // by placing a piece plainly. On the 25th the count first exceeds 24, so LB
                    // with X fires the helper, unless it has already been triggered.
                    if (step.StartsWith("Rotation helper") && !puzzle.RotationHelperTriggered && rotationScreens > RotationRetries)
                    {
                        return Then("hold LeftShoulder;press X;release LeftShoulder");
                    }
                    // The Color and Position helpers, unlike rotation, are fired as soon as their
                    // step shows.
                    if (step.StartsWith("Color helper") && !puzzle.ColorHelperTriggered)
                    {
                        return Then("hold LeftShoulder;press B;release LeftShoulder");
                    }
                    if (step.StartsWith("Position helper") && !puzzle.PositionHelperTriggered)
                    {
                        return Then("hold LeftShoulder;press Y;release LeftShoulder");
                    }
                    PuzzlePiece piece = puzzle.PieceServer.FocusedPiece;
                    // With no focused piece, DPadRight is sent and the next call looks again.
                    if (piece == null)
                    {
                        return Then("press DPadRight");
                    }
                    grab = PuzzleDriver.Centre(piece);
                    return Then(PuzzleDriver.MouseAt(grab) + ";click");
                }
                // Each right click is one command, and the orientation is checked again on the
                // next call until it reaches 0.
                if (moving.Orientation != 0)
                {
                    return Then("rclick");
                }
                Point home = PuzzleDriver.Home(puzzle, moving);
                // The mouse is offset from the home point by where the piece was grabbed. For
                // example, grab (500,300), CurrPos (460,270) and home (100,50) give mouse
                // (140,80), which puts the piece's corner on its home when it keeps its offset to
                // the mouse.
                return Then(PuzzleDriver.MouseAt(new Point(home.X + grab.X - moving.CurrPos.X, home.Y + grab.Y - moving.CurrPos.Y)) + ";click");
            }
        }

        /// <summary>
        /// The opening words of each tutorial screen, in the order shown, fourteen in all.
        /// </summary>
        static readonly string[] TutorialSteps = { "Hello!", "While playing", "When you have a piece grabbed", "Congratulations!",
            "On the other hand", "Combo", "Try placing another piece", "Now not all the pieces", "Sometimes things",
            "Rotation helper", "Color helper", "Position helper", "Game Modes", "Well this tutorial finishes here" };

        [Fact]
        public void TheTutorialAdvancesStepByStepToItsFinalScreenAndTheMenu()
        {
            TutorialPlayer player = new TutorialPlayer();
            // RotationRetries is 0, so every helper step is done with its helper and no step
            // repeats.
            GameRun.Direct(player.Next);

            Assert.False(player.WinSeen);
            // The count must match exactly, so a repeated or skipped screen fails here even if the
            // ones compared line up.
            Assert.Equal(TutorialSteps.Length, player.Screens.Count);
            for (int i = 0; i < TutorialSteps.Length; i++)
            {
                Assert.StartsWith(TutorialSteps[i], player.Screens[i]);
            }
            // The state machine sends every puzzle but a story one back to the puzzle picker.
            Assert.True(player.BackInMenu);
            Assert.Contains("Labels/en/SelectContinentLabel", player.MenuFrame);
        }

        [Fact]
        public void ResettingTheTutorialManagerStartsAgainAndOkShowsTheNextStepOnly()
        {
            List<string> screens = new List<string>();
            GameRun.Direct(game => Script(game));

            // Only two texts are seen: the reset shows the first step again, and one OK moves on
            // by just one step.
            Assert.Equal(2, screens.Count);
            Assert.StartsWith("Hello!", screens[0]);
            Assert.StartsWith("While playing", screens[1]);

            IEnumerable<string> Script(PuzzleWorldGame game)
            {
                foreach (string command in "wait 30;press A;wait 60;press DPadDown;wait 10;press DPadDown;wait 10;press A;wait 30".Split(';'))
                {
                    yield return command;
                }
                // The game state's own manager, reset with the puzzle and screen it already has.
                PuzzleGameState state = game.StateMachine.GameState;
                TutorialScreen screen = PuzzleDriver.Private<TutorialScreen>(state, "tutorialScreen");
                // Reset is given the puzzle and screen the state already holds, and its text must
                // go back to the first step.
                PuzzleDriver.Private<TutorialStateManager>(state, "tutorialStateManager").Reset(state.Puzzle, screen);
                screens.Add(screen.Text);
                yield return "press A";
                yield return "wait 5";
                screens.Add(screen.Text);
            }
        }

        [Fact]
        public void RetryingAHelperStepStartsNoWinMidTutorial()
        {
            // Each piece placed without the rotation helper puts the pieces back and shows the step again;
            // more retries than the puzzle has pieces.
            TutorialPlayer player = new TutorialPlayer { RotationRetries = 24 };
            GameRun.Direct(player.Next);

            Assert.False(player.WinSeen);
            // The 24 retries plus the 25th, where the helper is used; the tutorial still reaches
            // its last screen and the menu without a win.
            Assert.Equal(25, player.Screens.Count(s => s.StartsWith("Rotation helper")));
            Assert.StartsWith("Well this tutorial finishes here", player.Screens[player.Screens.Count - 1]);
            Assert.True(player.BackInMenu);
        }
    }
}
