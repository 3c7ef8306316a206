/*
 * Drives the real game through scripted command strings and checks how a puzzle is cut, shuffled,
 * started, played with pad and mouse, and finished. Each test passes a local iterator to
 * GameRun.Direct, which consumes its yielded commands and returns the run's text output. The
 * iterator copies game objects and flags into the test's locals between yields, so those locals
 * hold values only once Direct has drained the script. The asserts then read them, after first
 * checking that the output carries no "Error report". A static helper lays every piece's opaque
 * texture pixels back on the picture to check that knobs and sockets interlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PuzzleGame;
using PuzzleWorld;
using Xunit;

namespace Tests
{
    public class PuzzlePlayTests
    {
        /// <summary>
        /// Samples the timer twice: once before A ends the start sequence, and once some time
        /// after.
        /// </summary>
        [Fact]
        public void PlayCutsThePickedPictureIntoShuffledTurnedRowsAndTheTimerStartsAfterTheStartSequence()
        {
            Puzzle puzzle = null;
            PuzzlePiece[] pieces = null;
            float timeBeforeStart = 0, timeAfterStart = 0;
            string afterStart = null;
            // Play is lazy, so puzzle, pieces and the times stay unset until Direct runs the
            // script to the point where each is assigned.
            string output = GameRun.Direct(game => Play(game));

            IEnumerable<string> Play(PuzzleWorldGame game)
            {
                // Very Easy and Huge Pieces, each two steps left of Normal.
                foreach (string command in PuzzleDriver.StartSinglePuzzle(-2, -2))
                {
                    yield return command;
                }
                // Waits are frame counts at 60 per second, as ScoreTests' "wait " + TimeRemaining
                // * 60 shows, so this is two seconds spent inside the start sequence.
                yield return "wait 120";
                puzzle = game.StateMachine.GameState.Puzzle;
                // Reads the non-public member named "Pieces" by name, so renaming that member
                // breaks every test that uses it.
                pieces = PuzzleDriver.Private<PuzzlePiece[]>(puzzle, "Pieces");
                timeBeforeStart = puzzle.TimeRemaining;
                yield return "press A";
                yield return "wait 150";
                // Of the 150 frames (2.5 s), part still falls in the start sequence, so between
                // 0.1 and 3 seconds have run off.
                timeAfterStart = puzzle.TimeRemaining;
                afterStart = PuzzleDriver.Frame();
            }

            Assert.DoesNotContain("Error report", output);
            Assert.Contains("PuzzleImages/Africa/Kenia/", puzzle.SetupInfo.ImagePath);
            // Huge Pieces cut 6 x 4; the pieces tile the picture: 6 column and 4 row starts, areas adding up to it.
            Assert.Equal(24, pieces.Length);
            Assert.Equal(6, pieces.Select(p => p.ImagePos.X).Distinct().Count());
            Assert.Equal(4, pieces.Select(p => p.ImagePos.Y).Distinct().Count());
            Assert.Equal(puzzle.BackgroundImage.Width * puzzle.BackgroundImage.Height, pieces.Sum(p => p.ImagePos.Width * p.ImagePos.Height));
            AssertKnobsFitSockets(puzzle, pieces);
            // Shuffled, each a quarter turn, in rows under the board: the focused row on one line, the rest off screen.
            Assert.NotEqual(pieces.OrderBy(p => p.ImagePos.Y).ThenBy(p => p.ImagePos.X), pieces);
            Assert.All(pieces, p => Assert.Equal(0, p.Orientation % 90));
            Assert.Contains(pieces, p => p.Orientation != 0);
            Assert.All(pieces, p => Assert.True(p.CurrPos.Y > puzzle.PuzzleRect.Bottom, "a piece on the board"));
            // The distinct Y values of the pieces, sorted: the first is the focused row's line,
            // the second is where every other row waits.
            int[] rowLines = pieces.Select(p => p.CurrPos.Y).Distinct().OrderBy(y => y).ToArray();
            Assert.Equal(2, rowLines.Length);
            Assert.Equal(puzzle.PieceServer.NumPiecesPerRow, pieces.Count(p => p.CurrPos.Y == rowLines[0]));
            // The test treats 720 as the bottom of the screen.
            Assert.True(rowLines[1] > 720, "the other rows are on screen");
            // Very Easy is 300 s, kept through the start sequence (the HUD hidden), then running down on the HUD.
            Assert.Equal(300f, timeBeforeStart);
            Assert.InRange(timeAfterStart, 297f, 299.9f);
            // 297 to 299.9 seconds shows on the HUD as 04:57 to 04:59, so only the "04:5" prefix
            // is checked.
            Assert.Contains("text \"04:5", afterStart);
        }

        [Fact]
        public void LeavingThePuzzleDuringTheStartSequenceLeavesItDeafToLaterPresses()
        {
            PuzzleInitialSeqSubstate start = null;
            string output = GameRun.Direct(game => Play(game));

            IEnumerable<string> Play(PuzzleWorldGame game)
            {
                foreach (string command in PuzzleDriver.StartSinglePuzzle())
                {
                    yield return command;
                }
                // Captured while the start sequence is still the active substate, before the state
                // machine is forced back to the start.
                start = PuzzleDriver.Private<PuzzleInitialSeqSubstate>(game.StateMachine.GameState, "substateObj");
                // As a sign-out that leaves nobody signed in does.
                game.StateMachine.ForceGoToStart();
                yield return "press A";
                yield return "wait 2";
            }

            Assert.DoesNotContain("Error report", output);
            // WaitingForAKey still true means the A press after leaving never reached the
            // abandoned start sequence.
            Assert.True(start.WaitingForAKey, "the left start sequence took the press");
        }

        [Fact]
        public void PadMovesTheFocusPicksMovesTurnsAndReturnsAPieceAndFixesItOnlyOnItsOwnCellUnturned()
        {
            Puzzle puzzle = null;
            PuzzlePiece piece = null;
            // One entry per checked step; the single final comparison against eleven trues shows
            // which step failed by its position.
            List<object> seen = new List<object>();
            string output = GameRun.Direct(game => Play(game));

            IEnumerable<string> Play(PuzzleWorldGame game)
            {
                // Very Easy and Huge Pieces, each two steps left of Normal.
                foreach (string command in PuzzleDriver.StartSinglePuzzle(-2, -2))
                {
                    yield return command;
                }
                yield return "press A";
                yield return "wait 150";
                puzzle = game.StateMachine.GameState.Puzzle;
                PieceServer server = puzzle.PieceServer;
                PuzzlePiece first = server.FocusedPiece;
                // The Y of the focused row's line, used to check that a newly focused row slides
                // onto it.
                int line = first.CurrPos.Y;

                // Along the row and back, then to the next row (it slides onto the line) and back.
                yield return "press DPadRight";
                seen.Add(server.PosInRowOfFocusedPiece == 1 && server.FocusedPiece != first);
                yield return "press DPadLeft";
                seen.Add(server.FocusedPiece == first);
                yield return "press DPadDown";
                yield return "wait 40";
                // The 40 frames let the rows slide; the first row must then sit below 720 while
                // row 1 takes over its line.
                seen.Add(server.RowFocused == 1 && server.FocusedPiece.CurrPos.Y == line && first.CurrPos.Y > 720);
                yield return "press DPadUp";
                yield return "wait 40";
                seen.Add(server.RowFocused == 0 && first.CurrPos.Y == line);

                // A picks up, the stick moves, RB and LB turn a quarter each way, B puts it back.
                piece = server.FocusedPiece;
                // SafePos is where a piece goes back to after B or a wrong drop.
                Point safe = piece.SafePos;
                int turn = piece.Orientation;
                yield return "press A";
                seen.Add(puzzle.MovingPiece == piece);
                yield return "stick 1 0";
                yield return "wait 10";
                yield return "stick 0 0";
                // Ten frames of full right stick must carry the piece more than 100 px right, with
                // no vertical drift.
                seen.Add(piece.CurrPos.X > safe.X + 100 && piece.CurrPos.Y == safe.Y);
                yield return "press RightShoulder";
                seen.Add(piece.Orientation == (turn + 90) % 360);
                yield return "press LeftShoulder";
                yield return "press LeftShoulder";
                // RB then LB twice nets a quarter turn back: from 0 it goes 90, 0, 270, which
                // equals (0 + 270) % 360.
                seen.Add(piece.Orientation == (turn + 270) % 360);
                yield return "press B";
                // Putting a piece back with B must not count as a wrong placement.
                seen.Add(puzzle.MovingPiece == null && piece.CurrPos == safe && puzzle.PuzzleStats.NumWrongPiecePlacements == 0);

                // Dropped on its own cell but turned, then unturned on another cell: back to its place each time.
                Point home = PuzzleDriver.Home(puzzle, piece);
                yield return "press A";
                // Guarantees the piece is turned, so dropping it on its own cell counts as a miss.
                if (piece.Orientation == 0)
                {
                    yield return "press RightShoulder";
                }
                foreach (string command in PuzzleDriver.SteerWithStick(piece, home))
                {
                    yield return command;
                }
                yield return "press A";
                seen.Add(!piece.IsFixed && puzzle.MovingPiece == null && piece.CurrPos == safe && puzzle.PuzzleStats.NumWrongPiecePlacements == 1);
                yield return "press A";
                // Aims 60 px off the home cell, leftward when home lies more than 100 px right of
                // the board's left edge, else rightward. For example, PuzzlePos.X 200 and home.X
                // 400 give a target X of 340.
                foreach (string command in PuzzleDriver.DropUprightAt(piece, new Point(home.X + (home.X > puzzle.PuzzlePos.X + 100 ? -60 : 60), home.Y)))
                {
                    yield return command;
                }
                seen.Add(!piece.IsFixed && piece.CurrPos == safe && puzzle.PuzzleStats.NumWrongPiecePlacements == 2);

                // On its own cell unturned it is fixed there and leaves the row.
                yield return "press A";
                foreach (string command in PuzzleDriver.DropUprightAt(piece, home))
                {
                    yield return command;
                }
            }

            Assert.DoesNotContain("Error report", output);
            // Eleven checks: four for the focus, five for picking, moving, turning and putting
            // back, and two for the wrong drops.
            Assert.Equal(new object[] { true, true, true, true, true, true, true, true, true, true, true }, seen);
            Assert.True(piece.IsFixed);
            Assert.True(PuzzleDriver.AtHome(puzzle, piece));
            Assert.Equal(1, puzzle.NumPiecesInPlace);
            Assert.Null(puzzle.MovingPiece);
            // Once fixed, the piece leaves the row, so the focus has moved to another piece.
            Assert.NotEqual(piece, puzzle.PieceServer.FocusedPiece);
        }

        [Fact]
        public void MouseArrowsShowTheRowsAndClicksFinishThePuzzle()
        {
            Puzzle puzzle = null;
            PuzzlePiece[] pieces = null;
            List<int> rows = new List<int>();
            List<object> seen = new List<object>();
            string output = GameRun.Direct(game => Play(game));

            IEnumerable<string> Play(PuzzleWorldGame game)
            {
                // Very Easy and Huge Pieces, each two steps left of Normal.
                foreach (string command in PuzzleDriver.StartSinglePuzzle(-2, -2))
                {
                    yield return command;
                }
                yield return "click";
                yield return "wait 150";
                puzzle = game.StateMachine.GameState.Puzzle;
                pieces = PuzzleDriver.Private<PuzzlePiece[]>(puzzle, "Pieces");
                PieceServer server = puzzle.PieceServer;

                // The down arrow shows the next row, the up arrow the previous one, from the first to the last.
                rows.Add(server.RowFocused);
                // Clicks at x 1230: y 664 is the down arrow and y 628 the up arrow. From row 0 the
                // expected rows are 1, 0, then 5 (up from the first wraps to the last), then 0
                // (down from the last wraps to the first).
                foreach (int arrowY in new[] { 664, 628, 628, 664 })
                {
                    yield return "mouse 1230 " + arrowY;
                    yield return "click";
                    yield return "wait 40";
                    rows.Add(server.RowFocused);
                }

                // Picked by a click, turned by right clicks, dropped off its cell: back to its place.
                PuzzlePiece piece = server.FocusedPiece;
                Point safe = piece.SafePos;
                int turn = piece.Orientation;
                yield return PuzzleDriver.MouseAt(PuzzleDriver.Centre(piece));
                yield return "click";
                seen.Add(puzzle.MovingPiece == piece);
                yield return "rclick";
                seen.Add(piece.Orientation == (turn + 90) % 360);
                // Drops near the board's top-left corner while the piece is turned.
                yield return PuzzleDriver.MouseAt(new Point(puzzle.PuzzlePos.X + 10, puzzle.PuzzlePos.Y + 10));
                yield return "click";
                seen.Add(!piece.IsFixed && puzzle.MovingPiece == null && piece.CurrPos == safe && puzzle.PuzzleStats.NumWrongPiecePlacements == 1);

                // Every piece in turn: the first of the row, unturned, dropped on its own cell.
                for (int tries = 0; tries < pieces.Length && puzzle.NumPiecesInPlace < pieces.Length; tries++)
                {
                    // Waits with no frame limit until RowFocused equals PrevRow before reading the
                    // focused piece.
                    foreach (string command in PuzzleDriver.Until(() => server.RowFocused == server.PrevRow, int.MaxValue))
                    {
                        yield return command;
                    }
                    piece = server.FocusedPiece;
                    Point grab = PuzzleDriver.Centre(piece);
                    Point home = PuzzleDriver.Home(puzzle, piece);
                    yield return PuzzleDriver.MouseAt(grab);
                    yield return "click";
                    // Each right click adds a quarter turn, so at most three clicks bring the
                    // piece to 0.
                    while (piece.Orientation != 0)
                    {
                        yield return "rclick";
                    }
                    // Keeps the grab point's offset from SafePos, so the piece's corner lands on
                    // home. For example, grab (530,640), SafePos (500,600) and home (300,100) give
                    // a mouse at (330,140).
                    yield return PuzzleDriver.MouseAt(new Point(home.X + grab.X - piece.SafePos.X, home.Y + grab.Y - piece.SafePos.Y));
                    yield return "click";
                    if (!piece.IsFixed)
                    {
                        // A string entry makes the final comparison fail and names the piece and
                        // both positions.
                        seen.Add("piece " + tries + " not fixed, at " + piece.CurrPos + " for " + home);
                    }
                }
                yield return "wait 2";
                seen.Add(game.StateMachine.GameState.Substate == EPuzzleGameSubstate.WinSequence);
                // The captured frame is checked through GameRun.LastLook for the picture credit.
                yield return "look";
            }

            Assert.DoesNotContain("Error report", output);
            Assert.Equal(new[] { 0, 1, 0, 5, 0 }, rows);
            Assert.Equal(new object[] { true, true, true, true }, seen);
            Assert.Equal(24, puzzle.NumPiecesInPlace);
            Assert.All(pieces, p => Assert.True(p.IsFixed && PuzzleDriver.AtHome(puzzle, p)));
            Assert.Contains("Picture by", GameRun.LastLook(output));
        }

        // ---- helpers ----

        /// <summary>
        /// Lays every piece's opaque texture pixels back on the picture: knobs reach into the neighbours' cells and
        /// sockets leave room for them, so (nearly) every picture pixel is covered by exactly one piece.
        /// </summary>
        static void AssertKnobsFitSockets(Puzzle puzzle, PuzzlePiece[] pieces)
        {
            // cover counts, per picture pixel, how many pieces draw over it.
            int width = puzzle.BackgroundImage.Width, height = puzzle.BackgroundImage.Height;
            int[] cover = new int[width * height];
            int knobPixels = 0;
            foreach (PuzzlePiece piece in pieces)
            {
                Texture2D texture = piece.PieceImage;
                Color[] data = new Color[texture.Width * texture.Height];
                texture.GetData(data);
                // The texture reaches margin pixels past the cell. The same X offset is used for
                // both axes, scaled into picture pixels: for example, Offset.X 20 at scale 0.5
                // gives 10.
                int margin = (int)Math.Round(puzzle.ImageScale.X * piece.Offset.X);
                for (int ty = 0; ty < texture.Height; ty++)
                {
                    for (int tx = 0; tx < texture.Width; tx++)
                    {
                        // Maps a texture pixel to picture coordinates by removing the margin and
                        // adding the cell's origin.
                        int x = tx - margin + piece.ImagePos.X, y = ty - margin + piece.ImagePos.Y;
                        // Transparent pixels are sockets or padding; pixels outside the picture
                        // belong to knobs on the border and are not counted.
                        if (data[ty * texture.Width + tx].A == 0 || x < 0 || y < 0 || x >= width || y >= height)
                        {
                            continue;
                        }
                        cover[y * width + x]++;
                        Rectangle cell = piece.ImagePos;
                        // Opaque pixels outside the piece's own cell are its knobs, reaching into
                        // a neighbour's cell.
                        if (x < cell.X || y < cell.Y || x >= cell.X + cell.Width || y >= cell.Y + cell.Height)
                        {
                            knobPixels++;
                        }
                    }
                }
            }
            int once = cover.Count(c => c == 1);
            Assert.True(knobPixels > 0, "no knobs");
            // Requires only 99 percent single coverage, which leaves room for edge pixels where
            // neighbouring shapes meet imperfectly; the message gives the uncovered and doubled
            // counts.
            Assert.True(once >= 0.99 * cover.Length, "pixels covered once: " + once + " of " + cover.Length
                + ", none: " + cover.Count(c => c == 0) + ", twice: " + cover.Count(c => c > 1));
        }
    }
}
