using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using GUI2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PuzzleGame;

namespace Tests
{
    /// <summary>
    /// What the tests that play share: the way through the menus to a single puzzle, pieces taken home with the pad,
    /// waits on the game's state, and looks at what the game keeps private or drew last.
    /// </summary>
    public static class PuzzleDriver
    {
        /// <summary>From the start screen, by pad, to the main menu's Single Puzzle: the puzzle picker.</summary>
        public static readonly string[] ToPuzzlePicker = { "wait 30", "press A", "wait 60", "press DPadDown", "wait 10", "press A", "wait 60" };

        /// <summary>
        /// On the puzzle picker, by mouse: Africa, its first nation (Kenia) and that nation's first puzzle (Savanna), then
        /// the time difficulty and the pieces size each moved so many steps from their pick (Normal, Normal Pieces; minus
        /// is left).
        /// </summary>
        public static IEnumerable<string> PickKeniasFirstPuzzle(int timeSteps, int sizeSteps)
        {
            foreach (string line in new[] { "mouse 250 145", "click", "wait 5", "mouse 750 145", "click", "wait 5", "mouse 300 347", "click", "wait 5" })
            {
                yield return line;
            }
            foreach (string line in Arrow(514, timeSteps))
            {
                yield return line;
            }
            foreach (string line in Arrow(586, sizeSteps))
            {
                yield return line;
            }
        }

        static IEnumerable<string> Arrow(int y, int steps)
        {
            if (steps == 0)
            {
                yield break;
            }
            yield return "mouse " + (steps < 0 ? 588 : 888) + " " + y;
            for (int i = 0; i < Math.Abs(steps); i++)
            {
                yield return "click";
                yield return "wait 5";
            }
        }

        /// <summary>
        /// From the start screen to Kenia's first puzzle, its time and size moved as PickKeniasFirstPuzzle does, and Play:
        /// the puzzle's start sequence is on, waiting for a button.
        /// </summary>
        public static IEnumerable<string> StartSinglePuzzle(int timeSteps = 0, int sizeSteps = 0)
        {
            foreach (string line in ToPuzzlePicker)
            {
                yield return line;
            }
            foreach (string line in PickKeniasFirstPuzzle(timeSteps, sizeSteps))
            {
                yield return line;
            }
            yield return "mouse 1000 660";
            yield return "click";
            yield return "wait 60";
        }

        /// <summary>Waits a frame at a time until done, at most so many waits.</summary>
        public static IEnumerable<string> Until(Func<bool> done, int most = 60)
        {
            for (int i = 0; i < most && !done(); i++)
            {
                yield return "wait 1";
            }
        }

        /// <summary>Where a piece belongs on the screen.</summary>
        public static Point Home(Puzzle puzzle, PuzzlePiece piece)
        {
            return new Point(puzzle.PuzzlePos.X + (int)Math.Round(puzzle.ImageScale.X * piece.ImagePos.X),
                             puzzle.PuzzlePos.Y + (int)Math.Round(puzzle.ImageScale.Y * piece.ImagePos.Y));
        }

        /// <summary>
        /// Whether a piece stands on its cell: the game fixes it at the snapped point, which through screen fractions
        /// may round a pixel off Home (IsRightPlace allows two).
        /// </summary>
        public static bool AtHome(Puzzle puzzle, PuzzlePiece piece)
        {
            Point home = Home(puzzle, piece);
            return Math.Abs(piece.CurrPos.X - home.X) <= 1 && Math.Abs(piece.CurrPos.Y - home.Y) <= 1;
        }

        /// <summary>The middle of a piece's body, which a click hits whatever its turn.</summary>
        public static Point Centre(PuzzlePiece piece)
        {
            return new Point(piece.CurrPos.X + piece.Width / 2, piece.CurrPos.Y + piece.Height / 2);
        }

        /// <summary>The command that puts the mouse at a point.</summary>
        public static string MouseAt(Point point)
        {
            return "mouse " + point.X + " " + point.Y;
        }

        /// <summary>
        /// The stick command that takes the held piece toward target, or null once it is within a few pixels: the tilt
        /// makes the piece cover about a quarter of the distance a frame (speed grows with the tilt squared, full tilt
        /// moving 1000/60 pixels a frame across and 600/60 down).
        /// </summary>
        public static string StickToward(PuzzlePiece piece, Point target)
        {
            int dx = target.X - piece.CurrPos.X, dy = target.Y - piece.CurrPos.Y;
            if (Math.Abs(dx) <= 4 && Math.Abs(dy) <= 4)
            {
                return null;
            }
            return "stick " + Tilt(dx, 1000 / 60.0) + " " + Tilt(-dy, 600 / 60.0);
        }

        static string Tilt(int distance, double fullTiltPerFrame)
        {
            double tilt = Math.Min(1.0, Math.Sqrt(Math.Abs(distance) / 4.0 / fullTiltPerFrame));
            return (Math.Sign(distance) * tilt).ToString("0.####", CultureInfo.InvariantCulture);
        }

        /// <summary>Steers the held piece with the stick until it is within a few pixels of target, then lets the stick go.</summary>
        public static IEnumerable<string> SteerWithStick(PuzzlePiece piece, Point target)
        {
            for (int step = 0; step < 200; step++)
            {
                string command = StickToward(piece, target);
                if (command == null)
                {
                    break;
                }
                yield return command;
            }
            yield return "stick 0 0";
        }

        /// <summary>
        /// With the pad, once the rows stand still: A picks up the focused piece, RB turns it upright, the stick takes it
        /// to its cell and A drops it there.
        /// </summary>
        public static IEnumerable<string> PlaceNextPiece(Puzzle puzzle)
        {
            foreach (string line in Until(() => puzzle.PieceServer.PrevRow == puzzle.PieceServer.RowFocused && puzzle.PieceServer.FocusedPiece != null, 300))
            {
                yield return line;
            }
            PuzzlePiece piece = puzzle.PieceServer.FocusedPiece;
            yield return "press A";
            foreach (string line in DropUprightAt(piece, Home(puzzle, piece)))
            {
                yield return line;
            }
        }

        /// <summary>With the pad, the held piece: RB turns it upright, the stick takes it to target and A drops it there.</summary>
        public static IEnumerable<string> DropUprightAt(PuzzlePiece piece, Point target)
        {
            while (piece.Orientation != 0)
            {
                yield return "press RightShoulder";
            }
            foreach (string line in SteerWithStick(piece, target))
            {
                yield return line;
            }
            yield return "press A";
        }

        /// <summary>What the last presented frame drew, as `look` prints it.</summary>
        public static string Frame()
        {
            return string.Join("\n", SpriteBatch.LastFrame);
        }

        /// <summary>What a test may look at but the game keeps private: a field or property by name, of the owner's class or a base.</summary>
        public static T Private<T>(object owner, string name)
        {
            BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, any);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
                PropertyInfo property = type.GetProperty(name, any);
                if (property != null)
                {
                    return (T)property.GetValue(owner);
                }
            }
            throw new MissingMemberException(owner.GetType().Name, name);
        }

        /// <summary>The program's audio manager, made as PuzzleWorldGame makes it, from the output folder.</summary>
        public static GUIAudioManager CreateAudioAsTheProgramDoes()
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            // A game that ended by an exception never unloaded its music, and its playlist would answer our stops too.
            if (GUIAudioManager.Instance != null && GUIAudioManager.Instance.Songs != null)
            {
                GUIAudioManager.Instance.UnloadContent(null);
            }
            GUIAudioManager.Destroy();
            GUIAudioManager.Create("Content/Audio/PuzzleWorld.xgs", "Content/Audio/Wave Bank.xwb", "Content/Audio/Sound Bank.xsb");
            return GUIAudioManager.Instance;
        }

        /// <summary>The profile file the first player's sign-in writes to storage.</summary>
        public static string ProfilePath(string storage)
        {
            return Path.Combine(storage, "Player1", "Player1_Profile.xml");
        }
    }
}
