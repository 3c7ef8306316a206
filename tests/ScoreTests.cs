using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PuzzleGame;
using PuzzleWorld;
using Xunit;

namespace Tests
{
    public class ScoreTests
    {
        /// <summary>
        /// Kenia's first puzzle in Huge Pieces (6 x 4), the time difficulty moved by timeSteps from Normal, Play, then A
        /// past the start sequence: returns once the puzzle runs.
        /// </summary>
        static IEnumerable<string> StartPuzzle(PuzzleWorldGame game, int timeSteps)
        {
            foreach (string line in PuzzleDriver.StartSinglePuzzle(timeSteps, -2))
            {
                yield return line;
            }
            yield return "press A";
            foreach (string line in PuzzleDriver.Until(() => Playing(game) != null, 600))
            {
                yield return line;
            }
        }

        /// <summary>The puzzle when it is being played (no substate, not paused), else null.</summary>
        static Puzzle Playing(PuzzleWorldGame game)
        {
            PuzzleGameState state = game.StateMachine.GameState;
            if (state == null || !state.Active || state.Substate != EPuzzleGameSubstate.Playing || state.Puzzle.Paused)
            {
                return null;
            }
            return state.Puzzle;
        }

        [Fact]
        public void CorrectPiecesAddTimeAndGrowTheComboAMissShortensItAndItsEndResetsIt()
        {
            List<float[]> placed = new List<float[]>();   // time gained, combo count, combo window
            float[] miss = null;                          // window before, window after, combo count, wrong placements
            float[] afterWindow = null;                   // combo count, in combo
            GameRun.Direct(game => Script(game), GameRun.NewStorage());

            Assert.Equal(3, placed.Count);
            // Normal: 2 s more per combo step; the first window is 20 s, each correct piece takes 0.25 s off the next.
            Assert.InRange(placed[0][0], 1.9f, 2.0f);
            Assert.Equal(1, placed[0][1]);
            Assert.InRange(placed[0][2], 19.9f, 20.0f);
            Assert.InRange(placed[1][0], 3.9f, 4.0f);
            Assert.Equal(2, placed[1][1]);
            Assert.InRange(placed[1][2], 19.65f, 19.75f);
            // A miss takes 1.25 s off the running window and keeps the count.
            Assert.InRange(miss[0] - miss[1], 1.25f, 1.35f);
            Assert.Equal(2, miss[2]);
            Assert.Equal(1, miss[3]);
            // The window running out ends the combo; the next correct piece starts again from 1 with a full window.
            Assert.Equal(0, afterWindow[0]);
            Assert.Equal(0, afterWindow[1]);
            Assert.InRange(placed[2][0], 1.9f, 2.0f);
            Assert.Equal(1, placed[2][1]);
            Assert.InRange(placed[2][2], 19.9f, 20.0f);

            IEnumerable<string> Script(PuzzleWorldGame game)
            {
                foreach (string line in StartPuzzle(game, 0))
                {
                    yield return line;
                }
                Puzzle puzzle = Playing(game);
                for (int i = 0; i < 3; i++)
                {
                    if (i == 2)
                    {
                        // A miss: the focused piece, turned off 0, dropped where it lies.
                        PuzzlePiece piece = puzzle.PieceServer.FocusedPiece;
                        yield return "press A";
                        if (piece.Orientation == 0)
                        {
                            yield return "press RightShoulder";
                        }
                        float window = puzzle.ComboManager.CurrentComboTime;
                        yield return "press A";
                        miss = new float[] { window, puzzle.ComboManager.CurrentComboTime, puzzle.ComboManager.CurrentComboCount,
                            puzzle.PuzzleStats.NumWrongPiecePlacements };
                        yield return "wait 1200";
                        afterWindow = new float[] { puzzle.ComboManager.CurrentComboCount, puzzle.ComboManager.InComboTime ? 1 : 0 };
                    }
                    float before = 0;
                    foreach (string line in PuzzleDriver.PlaceNextPiece(puzzle))
                    {
                        if (line == "press A" && puzzle.MovingPiece != null)
                        {
                            before = puzzle.TimeRemaining;
                        }
                        yield return line;
                    }
                    placed.Add(new float[] { puzzle.TimeRemaining - before, puzzle.ComboManager.CurrentComboCount,
                        puzzle.ComboManager.CurrentComboTime });
                }
            }
        }

        [Fact]
        public void AComboFileOfTheDifficultySetsTheTimeACorrectPieceAddsAndItsWindow()
        {
            // The puzzle reads config\NormalDif.xml from the working directory, where the game ships none.
            string file = Path.Combine(AppContext.BaseDirectory, "config\\NormalDif.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<ComboManager><SecsIncreasePerCorrectPlace>5</SecsIncreasePerCorrectPlace>"
                + "<MaxComboTime>12</MaxComboTime></ComboManager>");
            float gained = 0, window = 0;
            try
            {
                GameRun.Direct(game => Script(game), GameRun.NewStorage());
            }
            finally
            {
                File.Delete(file);
            }

            Assert.InRange(gained, 4.9f, 5.0f);
            Assert.InRange(window, 11.9f, 12.0f);

            IEnumerable<string> Script(PuzzleWorldGame game)
            {
                foreach (string line in StartPuzzle(game, 0))
                {
                    yield return line;
                }
                Puzzle puzzle = Playing(game);
                foreach (string line in PuzzleDriver.PlaceNextPiece(puzzle))
                {
                    gained = puzzle.TimeRemaining;
                    yield return line;
                }
                gained = puzzle.TimeRemaining - gained;
                window = puzzle.ComboManager.CurrentComboTime;
            }
        }

        [Fact]
        public void ComboPointsFillTheHelpersInOrderAndLBWithXBOrYOrAClickUsesAFullOne()
        {
            List<int[]> points = new List<int[]>();   // rotation, image, position points after each correct piece
            float[] early = null;                     // image, position time left after LB+B, LB+Y unfilled; rotation after X
            float[] used = null;                      // rotation, image, position time left once used
            bool[] usedFlags = null;
            byte imageMaskAlpha = 0;
            float[] later = null;                     // time left of each, 21 s later
            GameRun.Direct(game => Script(game), GameRun.NewStorage());

            // Combo counts 1, 2, 3, ... fill rotation (15), then image (25), then position (35); overflow passes on.
            Assert.Equal(12, points.Count);
            Assert.Equal(new[] { 1, 0, 0 }, points[0]);
            Assert.Equal(new[] { 15, 0, 0 }, points[4]);
            Assert.Equal(new[] { 15, 6, 0 }, points[5]);
            Assert.Equal(new[] { 15, 25, 5 }, points[8]);
            Assert.Equal(new[] { 15, 25, 35 }, points[11]);
            // A helper that is not full does not start, nor a full one by X without LB.
            Assert.Equal(new[] { -1f, -1f, -1f }, early);
            // LB+X, a click on the image helper and LB+Y each start their full helper for its time.
            Assert.InRange(used[0], 19.5f, 20f);
            Assert.InRange(used[1], 14.5f, 15f);
            Assert.InRange(used[2], 17f, 17.5f);
            Assert.Equal(new[] { true, true, true }, usedFlags);
            Assert.Equal(255, imageMaskAlpha);
            Assert.Equal(new[] { -1f, -1f, -1f }, later);

            IEnumerable<string> Script(PuzzleWorldGame game)
            {
                foreach (string line in StartPuzzle(game, 0))
                {
                    yield return line;
                }
                Puzzle puzzle = Playing(game);
                for (int i = 0; i < 12; i++)
                {
                    foreach (string line in PuzzleDriver.PlaceNextPiece(puzzle))
                    {
                        yield return line;
                    }
                    points.Add(new[] { puzzle.RotationHelper.Points, puzzle.ImageHelper.Points, puzzle.PositionHelper.Points });
                    if (i == 5)
                    {
                        foreach (string line in new[] { "hold LeftShoulder", "press B", "press Y", "release LeftShoulder", "wait 2" })
                        {
                            yield return line;
                        }
                        early = new[] { puzzle.ImageHelper.TimeRemaining, puzzle.PositionHelper.TimeRemaining };
                    }
                }
                yield return "press X";
                yield return "wait 2";
                early = new[] { early[0], early[1], puzzle.RotationHelper.TimeRemaining };
                foreach (string line in new[] { "hold LeftShoulder", "press X", "release LeftShoulder", "mouse 150 390", "click",
                    "hold LeftShoulder", "press Y", "release LeftShoulder", "wait 2" })
                {
                    yield return line;
                }
                used = new[] { puzzle.RotationHelper.TimeRemaining, puzzle.ImageHelper.TimeRemaining, puzzle.PositionHelper.TimeRemaining };
                usedFlags = new[] { puzzle.RotationHelper.Used, puzzle.ImageHelper.Used, puzzle.PositionHelper.Used };
                imageMaskAlpha = puzzle.PuzzleMask.A;
                yield return "wait 1260";
                later = new[] { puzzle.RotationHelper.TimeRemaining, puzzle.ImageHelper.TimeRemaining, puzzle.PositionHelper.TimeRemaining };
            }
        }

        [Fact]
        public void FixingTheLastPieceWinsCountsUpTheScoreAndTheProfileKeepsTheBest()
        {
            string storage = GameRun.NewStorage();
            // Normal: 180 s, difficulty 2; A skips the count up to its total.
            int[] first = WinPuzzle(storage, 0, true);
            // score = time left x difficulty x 10 + (300 - initial time) x 5 + pieces x 20
            Assert.Equal(first[0] * 2 * 10 + (300 - 180) * 5 + 24 * 20, first[1]);
            Assert.Equal(first[1], BestScore(storage, "Savanna"));

            // Very Easy (300 s, difficulty 0) scores lower, counted up to the end; the profile keeps the best.
            int[] second = WinPuzzle(storage, -2, false);
            Assert.Equal(0 + 0 + 24 * 20, second[1]);
            Assert.Equal(first[1], BestScore(storage, "Savanna"));
        }

        /// <summary>
        /// Plays Savanna to the end with the pad, ends the fade with A, lets the stats count up (or skips the count
        /// with A) and presses OK, checking each frame on the way: returns the whole seconds left at the win and the
        /// total the win screen shows.
        /// </summary>
        static int[] WinPuzzle(string storage, int timeSteps, bool skipCount)
        {
            int timeLeft = -1;
            PuzzleGameResult result = null;
            string output = GameRun.Direct(game => Script(game), storage);
            string[] looks = GameRun.Frames(output);
            Assert.True(looks.Length >= 5, output);
            string fading = looks[0], counting = looks[1], counted = looks[2], menu = looks[3];

            // The fade shows only the prompt; the stats count up part by part, then OK takes the game to the picker.
            Assert.Contains("Press Any Button To Continue", fading);
            Assert.DoesNotContain("Windows/WinSequenceBackground1280", fading);
            int total = Shown(counted, 360);
            Assert.InRange(Shown(counting, 180) + Shown(counting, 234) + Shown(counting, 288), 1,
                Shown(counted, 180) + Shown(counted, 234) + Shown(counted, 288) - 1);
            Assert.Equal(0, Shown(counting, 360));
            Assert.Equal(total, Shown(counted, 180) + Shown(counted, 234) + Shown(counted, 288));
            Assert.Contains("Windows/WinSequenceBackground1280", counted);
            Assert.Contains("Buttons/en/Ok_Focused", counted);
            Assert.Contains("Labels/en/SelectContinentLabel", menu);
            // The state machine is handed the win, the puzzle and the time left.
            AssertResult(result, EPuzzleGameStateOutput.WinPuzzle, timeLeft);
            return new[] { timeLeft, total };

            IEnumerable<string> Script(PuzzleWorldGame game)
            {
                foreach (string line in StartPuzzle(game, timeSteps))
                {
                    yield return line;
                }
                Puzzle puzzle = Playing(game);
                for (int i = 0; i < 2 * puzzle.TotalNumOfPieces && puzzle.NumPiecesInPlace < puzzle.TotalNumOfPieces; i++)
                {
                    foreach (string line in PuzzleDriver.PlaceNextPiece(puzzle))
                    {
                        yield return line;
                    }
                }
                foreach (string line in PuzzleDriver.Until(() => game.StateMachine.GameState.Substate == EPuzzleGameSubstate.WinSequence))
                {
                    yield return line;
                }
                timeLeft = (int)puzzle.TimeRemaining;
                yield return "wait 10";
                yield return "look";
                yield return "wait 30";
                yield return "press A";
                yield return "wait 10";
                yield return "look";
                // Input counts only after half a second in a state.
                yield return "wait 30";
                yield return skipCount ? "press A" : "wait 120";
                yield return "wait 10";
                yield return "look";
                yield return "press A";
                yield return "wait 60";
                result = game.StateMachine.GameState.PuzzleResult;
                yield return "look";
            }
        }

        [Fact]
        public void TheTimerReachingZeroLosesAndOkReturnsToTheMenu()
        {
            string storage = GameRun.NewStorage();
            float timeLeft = -1;
            bool[] losing = null;   // lose sequence at 0 s; still so after an early A; still so after the A that ends the fade
            bool atMenu = false;
            PuzzleGameResult result = null;
            string output = GameRun.Direct(game => Script(game), storage);
            string[] looks = GameRun.Frames(output);
            Assert.True(looks.Length >= 4, output);

            Assert.Equal(0f, timeLeft);
            Assert.Equal(new[] { true, true, true }, losing);
            // The fade draws only the prompt over the puzzle; the dialog its background, heading and the focused OK.
            Assert.DoesNotContain("Windows/LoseSequenceBackground1280", looks[0]);
            Assert.Contains("Windows/LoseSequenceBackground1280", looks[1]);
            Assert.Contains("You ran out of time before finishing the puzzle!", looks[1]);
            Assert.Contains("Buttons/en/Ok_Focused", looks[1]);
            Assert.True(atMenu);
            Assert.Contains("Labels/en/SelectContinentLabel", looks[2]);
            // A lost puzzle records no score.
            Assert.Equal(-1, BestScore(storage, "Savanna"));
            AssertResult(result, EPuzzleGameStateOutput.LosePuzzle, 0);

            IEnumerable<string> Script(PuzzleWorldGame game)
            {
                foreach (string line in StartPuzzle(game, 2))   // Very Hard: 90 s
                {
                    yield return line;
                }
                Puzzle puzzle = Playing(game);
                yield return "wait " + (int)(puzzle.TimeRemaining * 60 + 10);
                losing = new bool[3];
                losing[0] = game.StateMachine.GameState.Substate == EPuzzleGameSubstate.LoseSequence;
                timeLeft = puzzle.TimeRemaining;
                yield return "press A";
                yield return "wait 2";
                losing[1] = game.StateMachine.GameState.Substate == EPuzzleGameSubstate.LoseSequence;
                yield return "look";
                yield return "wait 60";
                yield return "press A";
                yield return "wait 10";
                losing[2] = game.StateMachine.GameState.Substate == EPuzzleGameSubstate.LoseSequence;
                yield return "look";
                yield return "press A";
                yield return "wait 60";
                atMenu = game.StateMachine.CurrentState == game.StateMachine.MenuState;
                result = game.StateMachine.GameState.PuzzleResult;
                yield return "look";
            }
        }

        static void AssertResult(PuzzleGameResult result, EPuzzleGameStateOutput quitReason, int timeLeft)
        {
            Assert.Equal(quitReason, result.QuitReason);
            Assert.Equal(PuzzleSetupInfo.Nation.Kenia, result.Nation);
            Assert.Equal("Savanna", result.PuzzleName);
            Assert.Equal(timeLeft, (int)result.TimeLeft);
        }

        /// <summary>The number a win screen value label shows on the row at this height (time left 180, total 360).</summary>
        static int Shown(string frame, int row)
        {
            string at = "\" 973," + row;
            foreach (string line in frame.Split('\n'))
            {
                if (line.StartsWith("text \"") && line.EndsWith(at))
                {
                    return int.Parse(line.Substring(6, line.Length - 6 - at.Length));
                }
            }
            return -1;
        }

        static int BestScore(string storage, string puzzleName)
        {
            XDocument profile = XDocument.Load(PuzzleDriver.ProfilePath(storage));
            XElement puzzle = profile.Descendants("PuzzleInfoProfile").First(p => (string)p.Element("PuzzleName") == puzzleName);
            return (int)puzzle.Element("BestScore");
        }
    }
}
