// Stand-in of XNA 3.1 (no XNA type of its own): the console input behind GamePad, Mouse and Keyboard. A background
// thread reads lines from the Console.In current when Game.Run starts (a later Run on the same Console.In goes on
// reading it); Game.Run lets each frame take at most one command:
//   press/hold/release <Buttons>, stick <x> <y>, mouse <x> <y>, click, rclick, key <Keys>  (press, click, rclick
//   and key are down one frame and up the next), wait <n> (n frames at once), look (prints SpriteBatch.LastFrame,
//   then "end of frame"), quit (Exit). The end of the input quits too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Input
{
    internal static class ConsoleInput
    {
        static readonly object gate = new object();
        static TextReader source;
        static Queue<string> lines = new Queue<string>();
        static bool ended;

        static Buttons heldButtons;
        static Buttons onceButtons;
        static Keys onceKey;
        static int framesToRun;

        internal static Vector2 LeftStick;
        internal static int MouseX;
        internal static int MouseY;
        internal static bool LeftClick;
        internal static bool RightClick;

        internal static Buttons ButtonsDown
        {
            get { return heldButtons | onceButtons; }
        }

        internal static Keys[] KeysDown
        {
            get { return onceKey == Keys.None ? new Keys[0] : new Keys[] { onceKey }; }
        }

        /// <summary>Called by Game.Run: reads Console.In from now on, unless it is the input already read.</summary>
        internal static void Attach()
        {
            EndOnceInputs();
            framesToRun = 0;

            TextReader input = Console.In;
            Queue<string> queue;
            lock (gate)
            {
                if (input == source)
                {
                    return;
                }
                source = input;
                queue = new Queue<string>();
                lines = queue;
                ended = false;
            }

            heldButtons = 0;
            LeftStick = Vector2.Zero;
            MouseX = 0;
            MouseY = 0;

            Thread reader = new Thread(() => Read(input, queue));
            reader.IsBackground = true;
            reader.Name = "Console input";
            reader.Start();
        }

        static void Read(TextReader input, Queue<string> queue)
        {
            while (true)
            {
                string line;
                try
                {
                    line = input.ReadLine();
                }
                catch (IOException)
                {
                    line = null;
                }
                catch (ObjectDisposedException)
                {
                    line = null;
                }

                lock (gate)
                {
                    if (queue != lines)
                    {
                        return; // a later Run reads another input
                    }
                    if (line == null)
                    {
                        ended = true;
                        Monitor.PulseAll(gate);
                        return;
                    }
                    queue.Enqueue(line);
                    Monitor.PulseAll(gate);
                }
            }
        }

        /// <summary>
        /// Called by Game.Run at the start of each frame: releases what was down for one frame, then takes at most
        /// one command, waiting for one up to wait when none is queued. Calls game.Exit() on quit or end of input.
        /// </summary>
        internal static void BeginFrame(Game game, TimeSpan wait)
        {
            EndOnceInputs();
            if (framesToRun > 0)
            {
                framesToRun--;
                return;
            }

            string command = null;
            bool end = false;
            lock (gate)
            {
                DateTime until = DateTime.UtcNow + (wait > TimeSpan.FromMilliseconds(1) ? wait : TimeSpan.FromMilliseconds(1));
                while (command == null)
                {
                    while (lines.Count > 0 && command == null)
                    {
                        string line = lines.Dequeue();
                        if (line.Trim().Length > 0)
                        {
                            command = line.Trim();
                        }
                    }
                    TimeSpan left = until - DateTime.UtcNow;
                    if (command != null || ended || left <= TimeSpan.Zero)
                    {
                        break;
                    }
                    Monitor.Wait(gate, left);
                }
                end = command == null && ended;
            }

            if (end)
            {
                game.Exit();
            }
            else if (command != null)
            {
                Apply(game, command);
            }
        }

        static void EndOnceInputs()
        {
            onceButtons = 0;
            onceKey = Keys.None;
            LeftClick = false;
            RightClick = false;
        }

        static void Apply(Game game, string command)
        {
            string[] words = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string verb = words[0].ToLowerInvariant();
            Buttons button;
            Keys key;
            float x, y;
            int n;
            bool understood = true;

            if (verb == "press" && words.Length == 2 && TryName(words[1], out button))
            {
                onceButtons = button;
                framesToRun = 1;
            }
            else if (verb == "hold" && words.Length == 2 && TryName(words[1], out button))
            {
                heldButtons |= button;
            }
            else if (verb == "release" && words.Length == 2 && TryName(words[1], out button))
            {
                heldButtons &= ~button;
            }
            else if (verb == "stick" && words.Length == 3 && TryNumber(words[1], out x) && TryNumber(words[2], out y))
            {
                LeftStick = new Vector2(x, y);
            }
            else if (verb == "mouse" && words.Length == 3 && TryNumber(words[1], out x) && TryNumber(words[2], out y))
            {
                MouseX = (int)x;
                MouseY = (int)y;
            }
            else if (verb == "click" && words.Length == 1)
            {
                LeftClick = true;
                framesToRun = 1;
            }
            else if (verb == "rclick" && words.Length == 1)
            {
                RightClick = true;
                framesToRun = 1;
            }
            else if (verb == "key" && words.Length == 2 && TryName(words[1], out key) && key != Keys.None)
            {
                onceKey = key;
                framesToRun = 1;
            }
            else if (verb == "wait" && words.Length == 2 && int.TryParse(words[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && n >= 1)
            {
                framesToRun = n - 1; // this frame is the first of the n
            }
            else if (verb == "look" && words.Length == 1)
            {
                TextWriter output = Console.Out;
                foreach (string drawn in SpriteBatch.LastFrame)
                {
                    output.WriteLine(drawn);
                }
                output.WriteLine("end of frame");
                output.Flush();
            }
            else if (verb == "quit" && words.Length == 1)
            {
                game.Exit();
            }
            else
            {
                understood = false;
            }

            if (!understood)
            {
                Console.Out.WriteLine("unknown command: " + command);
                Console.Out.Flush();
            }
        }

        static bool TryName<T>(string word, out T value) where T : struct, Enum
        {
            foreach (T candidate in Enum.GetValues<T>())
            {
                if (string.Equals(candidate.ToString(), word, StringComparison.OrdinalIgnoreCase))
                {
                    value = candidate;
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        static bool TryNumber(string word, out float value)
        {
            return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
