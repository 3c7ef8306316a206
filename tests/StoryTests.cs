/*
 * Drives the running game with GameRun.Direct. A callback inspects the state machine and menu
 * screens on each step, partly through private fields read by PuzzleDriver.Private, and returns
 * the next input, or null to stop. PrepareProfile writes a saved profile in a first run,
 * ToMainMenuButton and PlayNation steer the menus by pad, PadSolver plays the puzzle piece by
 * piece, and Started takes a snapshot of the puzzle as it begins. Later runs on the same storage
 * continue from that profile, and SavedNation reads the results back from the profile XML. The
 * tests cover story progression, the chosen difficulty, the trial's end, replays past Africa and
 * the map's per-frame vertex declaration.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using GUI2D;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using PuzzleGame;
using PuzzleSetupInfo;
using PuzzleWorld;
using PuzzleWorldMenu;
using Xunit;

namespace Tests
{
    public class StoryTests
    {
        static Screen MenuScreen(PuzzleWorldGame game)
        {
            // The current menu screen is kept in a private field of the menu state, so it is read
            // by name.
            return PuzzleDriver.Private<Screen>(game.StateMachine.MenuState, "currentScreen");
        }

        /// <summary>
        /// Plays the puzzle on the table as a pad player, a piece at a time as PuzzleDriver.PlaceNextPiece does.
        /// Returns null when no puzzle is being played.
        /// </summary>
        class PadSolver
        {
            /// <summary>
            /// Steps for the piece being placed; dropped whenever play pauses so the next piece
            /// starts afresh.
            /// </summary>
            IEnumerator<string> placing;

            public string Next(PuzzleWorldGame game)
            {
                if (game.StateMachine.CurrentState != game.StateMachine.GameState)
                {
                    return null;
                }
                PuzzleGameState state = game.StateMachine.GameState;
                if (state.Substate != EPuzzleGameSubstate.Playing)
                {
                    // The start sequence waits for any button, the win screen's stats go on with A.
                    placing = null;
                    return "press A";
                }
                // A new enumerator is started when there is none or the last one ran out; the
                // first MoveNext makes Current the first step.
                if (placing == null || !placing.MoveNext())
                {
                    placing = PuzzleDriver.PlaceNextPiece(state.Puzzle).GetEnumerator();
                    placing.MoveNext();
                }
                return placing.Current;
            }
        }

        /// <summary>
        /// Writes a profile as an earlier run of the game would have: the game starts, signs the player in,
        /// and the given change is made through the profile's own API and saved by it.
        /// </summary>
        static void PrepareProfile(string storage, Action<PlayerProfile> change)
        {
            bool saved = false;
            GameRun.Direct(game =>
            {
                // Once the change is saved, the next step ends the run.
                if (saved)
                {
                    return null;
                }
                // Keeps pressing A until the player is signed in and the main menu is shown, the
                // point a normal start reaches.
                if (game.ActiveProfile == null || !(MenuScreen(game) is MainMenu))
                {
                    return "press A";
                }
                change(game.ActiveProfile);
                // Saved through the profile's own method, so the file has the game's own format.
                game.ActiveProfile.SaveProfile();
                saved = true;
                return "wait 1";
            }, storage);
        }

        static XElement SavedNation(string storage, Nation nation)
        {
            XDocument profile = XDocument.Load(PuzzleDriver.ProfilePath(storage));
            foreach (XElement element in profile.Descendants("NationProfile"))
            {
                // Matches the Nation element's text against the enum name; no match throws, naming
                // the nation.
                if (element.Element("Nation").Value == nation.ToString())
                {
                    return element;
                }
            }
            throw new InvalidOperationException(nation + " not in the saved profile");
        }

        static bool Drawn(string what)
        {
            return PuzzleDriver.Frame().Contains(what);
        }

        /// <summary>From the start screen, through the main menu's pad focus, to the button named.</summary>
        static string ToMainMenuButton(PuzzleWorldGame game, string button)
        {
            // The start screen takes any press of A to move on.
            if (MenuScreen(game) is StartScreen)
            {
                return "press A";
            }
            // Steps focus down until the focused image of the wanted button is drawn, then presses
            // it.
            return Drawn("Buttons/en/" + button + "_Focused") ? "press A" : "press DPadDown";
        }

        /// <summary>
        /// On the story map, by pad: A enters the map's pad mode, DPadRight walks the playable nations, A
        /// selects the one wanted, down goes to Play and A plays it.
        /// </summary>
        static string PlayNation(StoryMode story, Nation nation)
        {
            MapControl map = story.WorldTourSelector;
            // While the wanted nation is not selected, the map is first put into pad mode, then
            // walked right to the nation and selected with A.
            if (map.SelectedItem == null || map.SelectedItem.Nation != nation)
            {
                if (!map.IsAbsorbingGamePadInputs)
                {
                    return "press A";
                }
                return map.FocusedItem != null && map.FocusedItem.Nation == nation ? "press A" : "press DPadRight";
            }
            // With the right nation selected, focus is moved down to the Play button and A starts
            // the puzzle.
            return PuzzleDriver.Private<Button>(story, "playPuzzleButton").Focus ? "press A" : "press DPadDown";
        }

        class Started
        {
            public Nation Nation;
            public string PuzzleName;
            public PuzzlePiecesSize Size;
            public PuzzleTimeDifficulty Time;
            public bool StoryPuzzle;
            public int Pieces;
            public float TimeRemaining;

            /// <summary>
            /// Copies the setup at the first game step, so TimeRemaining is the starting time
            /// before the clock runs.
            /// </summary>
            public Started(Puzzle puzzle)
            {
                Nation = puzzle.SetupInfo.Nation;
                PuzzleName = puzzle.SetupInfo.PuzzleName;
                Size = puzzle.SetupInfo.PuzzleSize;
                Time = puzzle.SetupInfo.TimeDifficulty;
                StoryPuzzle = puzzle.SetupInfo.IsWorldTourPuzzle;
                Pieces = puzzle.TotalNumOfPieces;
                TimeRemaining = puzzle.TimeRemaining;
            }
        }

        /// <summary>Finishes every puzzle of the nations given, through the profile's own API.</summary>
        static Action<PlayerProfile> Finish(params Nation[] nations)
        {
            return profile =>
            {
                foreach (Nation nation in nations)
                {
                    foreach (PuzzleInfoProfile puzzle in profile.GetNationProfile(nation).PuzzlesInfo)
                    {
                        // Records a score of 100 and a story-mode finish for each puzzle record
                        // the nation holds.
                        profile.UpdateFromPuzzleResults(nation, puzzle.PuzzleName, 100, true);
                    }
                }
            };
        }

        /// <summary>Starts the game on storage and plays the nation by pad; what the started puzzle is.</summary>
        static Started StartStoryPuzzle(string storage, Nation nation)
        {
            Started started = null;
            GameRun.Direct(game =>
            {
                // Stops on the first step of the game state, as soon as the puzzle exists.
                if (game.StateMachine.CurrentState == game.StateMachine.GameState)
                {
                    started = new Started(game.StateMachine.GameState.Puzzle);
                    return null;
                }
                return MenuScreen(game) is StoryMode story ? PlayNation(story, nation) : ToMainMenuButton(game, "StoryMode");
            }, storage);
            return started;
        }

        [Fact]
        public void StoryModePlaysTheNationsNextUnfinishedPuzzleAndTwoFinishedPuzzlesOpenTheNextNation()
        {
            string storage = GameRun.NewStorage();
            string first = null, second = null;
            // Kenia's first puzzle is finished beforehand, so story mode has to pick the second
            // one.
            PrepareProfile(storage, profile =>
            {
                first = profile.GetNationProfile(Nation.Kenia).PuzzlesInfo[0].PuzzleName;
                second = profile.GetNationProfile(Nation.Kenia).PuzzlesInfo[1].PuzzleName;
                profile.UpdateFromPuzzleResults(Nation.Kenia, first, 100, true);
            });
            // One finished puzzle leaves South Africa closed in the saved file.
            Assert.Equal("Inactive", SavedNation(storage, Nation.SouthAfrica).Element("State").Value);

            PadSolver solver = new PadSolver();
            Started started = null;
            Screen after = null;
            Nation? focusedAfter = null;
            GameRun.Direct(game =>
            {
                if (game.StateMachine.CurrentState == game.StateMachine.GameState)
                {
                    // Keeps the first snapshot; the later calls during play do not replace it.
                    started = started ?? new Started(game.StateMachine.GameState.Puzzle);
                    return solver.Next(game);
                }
                if (!(MenuScreen(game) is StoryMode story))
                {
                    return ToMainMenuButton(game, "StoryMode");
                }
                // started is still null before the puzzle; once set, reaching StoryMode again
                // means the game returned after the win.
                if (started == null)
                {
                    return PlayNation(story, Nation.Kenia);
                }
                // Back from the puzzle: A on the map focuses the first playable nation not yet finished.
                after = story;
                if (!story.WorldTourSelector.IsAbsorbingGamePadInputs)
                {
                    return "press A";
                }
                // Null-conditional, so an empty focus on the map records null rather than
                // throwing.
                focusedAfter = story.WorldTourSelector.FocusedItem?.Nation;
                return null;
            }, storage);

            Assert.NotNull(started);
            Assert.Equal(Nation.Kenia, started.Nation);
            Assert.Equal(second, started.PuzzleName);
            Assert.True(started.StoryPuzzle);
            // A new profile is on Easy: in Africa the helper gives tiny pieces (6 x 4) and very easy time (300 s).
            Assert.Equal(PuzzlePiecesSize.Tiny, started.Size);
            Assert.Equal(PuzzleTimeDifficulty.VeryEasy, started.Time);
            // Tiny is a 6 x 4 grid: 24 pieces.
            Assert.Equal(24, started.Pieces);
            Assert.Equal(300f, started.TimeRemaining);

            Assert.IsType<StoryMode>(after);
            // The first nation still to play is South Africa, which Kenia's second win opened.
            Assert.Equal(Nation.SouthAfrica, focusedAfter);
            XElement kenia = SavedNation(storage, Nation.Kenia);
            Assert.Equal("Finished", kenia.Element("State").Value);
            foreach (XElement puzzle in kenia.Descendants("PuzzleInfoProfile"))
            {
                // Every Kenia record in the saved file is marked finished in story mode.
                Assert.Equal("true", puzzle.Element("FinishedInStoryMode").Value);
            }
            Assert.Equal("Unselected", SavedNation(storage, Nation.SouthAfrica).Element("State").Value);
            Assert.Equal("Inactive", SavedNation(storage, Nation.Egypt).Element("State").Value);
        }

        [Fact]
        public void StoryDifficultyChosenInOptionsSetsTheNextStoryPuzzle()
        {
            string storage = GameRun.NewStorage();
            Started started = null;
            bool optionsLeft = false;
            GameRun.Direct(game =>
            {
                if (game.StateMachine.CurrentState == game.StateMachine.GameState)
                {
                    started = new Started(game.StateMachine.GameState.Puzzle);
                    return null;
                }
                Screen screen = MenuScreen(game);
                if (screen is OptionsScreen options)
                {
                    // The difficulty combo is a private field of the options screen; DPadDown
                    // moves focus until it is reached.
                    ComboBox difficulty = PuzzleDriver.Private<ComboBox>(options, "difficultyLevelCombo");
                    if (!difficulty.Focus)
                    {
                        return "press DPadDown";
                    }
                    // The combo index is compared with the enum value, so the combo lists the
                    // levels in enum order; DPadRight steps to Hard.
                    if (difficulty.SelectedIndex != (int)StoryModeDifficultyLevel.Hard)
                    {
                        return "press DPadRight";
                    }
                    // Once Hard is set, B leaves the options and the next target becomes
                    // StoryMode.
                    optionsLeft = true;
                    return "press B";
                }
                if (screen is StoryMode story)
                {
                    return PlayNation(story, Nation.Kenia);
                }
                return ToMainMenuButton(game, optionsLeft ? "StoryMode" : "Options");
            }, storage);

            Assert.NotNull(started);
            Assert.Equal(Nation.Kenia, started.Nation);
            // Hard in Africa: medium pieces (9 x 8) and normal time (180 s).
            Assert.Equal(PuzzlePiecesSize.Medium, started.Size);
            Assert.Equal(PuzzleTimeDifficulty.Normal, started.Time);
            // Medium is 9 x 8: 72 pieces.
            Assert.Equal(72, started.Pieces);
            Assert.Equal(180f, started.TimeRemaining);
            XDocument profile = XDocument.Load(PuzzleDriver.ProfilePath(storage));
            // The choice is saved in the profile, not only in the running game.
            Assert.Equal("Hard", profile.Root.Element("DifficultyLevel").Value);
        }

        [Fact]
        public void WinningTheLastPuzzleOfAfricaInTheTrialShowsTheTrialsEndAndLeavesTheMap()
        {
            string storage = GameRun.NewStorage();
            string last = null;
            PrepareProfile(storage, profile =>
            {
                // Africa's first four nations are finished outright and Morocco's first puzzle
                // too, so winning Morocco's second finishes the continent.
                Finish(Nation.Kenia, Nation.SouthAfrica, Nation.Egypt, Nation.Madagascar)(profile);
                PuzzleInfoProfile[] morocco = profile.GetNationProfile(Nation.Morocco).PuzzlesInfo;
                profile.UpdateFromPuzzleResults(Nation.Morocco, morocco[0].PuzzleName, 100, true);
                last = morocco[1].PuzzleName;
            });

            PadSolver solver = new PadSolver();
            Started started = null;
            Screen afterWin = null, afterOk = null;
            string message = null;
            bool backFromWin = false;
            GameRun.Direct(game =>
            {
                if (game.StateMachine.CurrentState == game.StateMachine.GameState)
                {
                    started = started ?? new Started(game.StateMachine.GameState.Puzzle);
                    return solver.Next(game);
                }
                Screen screen = MenuScreen(game);
                if (started == null)
                {
                    return screen is StoryMode story ? PlayNation(story, Nation.Morocco) : ToMainMenuButton(game, "StoryMode");
                }
                if (!backFromWin)
                {
                    // Back after the win: the frame drawn last is still the puzzle's, so two frames before the look.
                    backFromWin = true;
                    return "wait 2";
                }
                if (message == null)
                {
                    // Look at what the screen shows, then OK the message.
                    afterWin = screen;
                    // The text of the drawn frame, taken before the message is dismissed.
                    message = PuzzleDriver.Frame();
                    return "press A";
                }
                afterOk = screen;
                return null;
            }, storage);

            Assert.NotNull(started);
            Assert.Equal(Nation.Morocco, started.Nation);
            Assert.Equal(last, started.PuzzleName);
            Assert.Equal("Finished", SavedNation(storage, Nation.Morocco).Element("State").Value);
            Assert.IsType<StoryMode>(afterWin);
            Assert.Contains("completed all the puzzles in the trial version", message);
            // Dismissing the trial message leaves the map for the main menu.
            Assert.IsType<MainMenu>(afterOk);
        }

        [Fact]
        public void AFinishedNationReplaysItsFirstPuzzleAndTheFullGameGoesOnPastAfrica()
        {
            // Kenia finished: Play on it again starts the first puzzle of its folder.
            string storage = GameRun.NewStorage();
            PrepareProfile(storage, Finish(Nation.Kenia));
            // Playing a finished nation again starts the first puzzle of its folder, still as a
            // story puzzle.
            Started replay = StartStoryPuzzle(storage, Nation.Kenia);
            Assert.Equal(Nation.Kenia, replay.Nation);
            Assert.Equal(NationContinent.GetPuzzleNamesInNation(Nation.Kenia)[0], replay.PuzzleName);
            Assert.True(replay.StoryPuzzle);

            // All of Africa finished: the full game opens the next nation that has puzzles, with Asia's settings
            // (Easy: small pieces, 8 x 6, and easy time, 240 s).
            storage = GameRun.NewStorage();
            // Every African nation is finished, taken from the catalogue.
            PrepareProfile(storage, Finish(NationContinent.GetNations(Continent.Africa).ToArray()));
            Started asia;
            try
            {
                // The full game is needed to go past Africa; the trial value is restored in the
                // finally block.
                Guide.SimulateTrialMode = false;
                asia = StartStoryPuzzle(storage, Nation.Japan);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
            Assert.Equal(Nation.Japan, asia.Nation);
            Assert.Equal(PuzzlePiecesSize.Small, asia.Size);
            Assert.Equal(PuzzleTimeDifficulty.Easy, asia.Time);
            // Small is 8 x 6: 48 pieces.
            Assert.Equal(48, asia.Pieces);
            Assert.Equal(240f, asia.TimeRemaining);
        }

        [Fact]
        public void TheMapReleasesTheVertexDeclarationItDrawsEachFrameWith()
        {
            VertexDeclaration drawn = null;
            bool shown = false;
            GameRun.Direct(game =>
            {
                if (!(MenuScreen(game) is StoryMode story))
                {
                    return ToMainMenuButton(game, "StoryMode");
                }
                if (!shown)
                {
                    shown = true;
                    // Waits two frames so the map has drawn before the device is read.
                    return "wait 2";
                }
                // The device's current declaration is the one the map set last while drawing.
                drawn = story.GraphicsDevice.VertexDeclaration;
                return null;
            });

            // The map is the last to set one: its declaration of the frame drawn.
            Assert.NotNull(drawn);
            Assert.True(drawn.IsDisposed);
        }
    }
}
