using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using PuzzleWorld;
using Xunit;

// Every test drives the one program and its static state (console, sign-in, audio): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the program as the README's start command does (Program.Main with the output folder as working
    /// directory), feeds it console commands and returns what it printed. Each run gets a fresh storage folder
    /// unless it is handed one, so a second run can load what the first saved.
    /// </summary>
    public static class GameRun
    {
        public static string NewStorage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "puzzle-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Play(string commands, string storage = null, string workingDirectory = null)
        {
            return Run(storage, workingDirectory, () =>
            {
                Console.SetIn(Commands(commands));
                typeof(PuzzleWorldGame).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            });
        }

        /// <summary>
        /// Runs a PuzzleWorldGame whose console input comes from a director: on the game's thread, after an Update,
        /// once the previous command has had its frames, the director looks at the game and gives the next command
        /// line (null ends the input, which quits). Returns what the game printed.
        /// </summary>
        public static string Direct(Func<PuzzleWorldGame, string> director, string storage = null)
        {
            return Run(storage, null, () =>
            {
                using (DirectedGame game = new DirectedGame(director))
                {
                    Console.SetIn(game.Feed);
                    game.Run();
                }
            });
        }

        /// <summary>
        /// Direct with a script written as an iterator: each yield is the next command, and the code after it sees
        /// the game once that command has had its frames. The script ends the input when it ends.
        /// </summary>
        public static string Direct(Func<PuzzleWorldGame, IEnumerable<string>> script, string storage = null)
        {
            IEnumerator<string> commands = null;
            return Direct(game =>
            {
                if (commands == null)
                {
                    commands = script(game).GetEnumerator();
                }
                return commands.MoveNext() ? commands.Current : null;
            }, storage);
        }

        /// <summary>Console input of these commands, ';' between them.</summary>
        public static TextReader Commands(string commands)
        {
            return new StringReader(commands.Replace(";", "\n") + "\n");
        }

        /// <summary>
        /// Runs a game (run sets the console input and runs it) in the working directory (the output folder unless
        /// given) with storage (a fresh folder unless given) and the audio singleton made anew; returns what it printed.
        /// </summary>
        public static string Run(string storage, string workingDirectory, Action run)
        {
            Environment.CurrentDirectory = workingDirectory ?? AppContext.BaseDirectory;
            Environment.SetEnvironmentVariable("XNA_STORAGE_DIR", storage ?? NewStorage());
            // The program is one game a process: its audio singleton is made anew for each run.
            GUI2D.GUIAudioManager.Destroy();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetOut(output);
                run();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                Environment.CurrentDirectory = AppContext.BaseDirectory;
                // A run that failed never unloaded its music, whose handler would go on changing songs.
                if (GUI2D.GUIAudioManager.Instance != null && GUI2D.GUIAudioManager.Instance.Songs != null)
                {
                    GUI2D.GUIAudioManager.Instance.UnloadContent(null);
                }
            }
            return output.ToString();
        }

        class DirectedGame : PuzzleWorldGame
        {
            public readonly DirectorReader Feed = new DirectorReader();
            readonly Func<PuzzleWorldGame, string> director;
            int settle = 2;

            public DirectedGame(Func<PuzzleWorldGame, string> director)
            {
                this.director = director;
            }

            protected override void Update(GameTime gameTime)
            {
                base.Update(gameTime);
                if (--settle > 0 || !Feed.Waiting)
                {
                    return;
                }
                string command = director(this);
                string[] words = (command ?? "").Split(' ');
                settle = words[0] == "wait" ? int.Parse(words[1]) + 2 : 2;
                Feed.Give(command);
                // The line is queued once the reader asks for the next one, so the next frame takes it.
                SpinWait.SpinUntil(() => command == null || Feed.Waiting, 1000);
            }
        }

        class DirectorReader : TextReader
        {
            readonly SemaphoreSlim given = new SemaphoreSlim(0);
            volatile bool waiting;
            string next;

            public bool Waiting
            {
                get { return waiting; }
            }

            public void Give(string command)
            {
                waiting = false;
                next = command;
                given.Release();
            }

            public override string ReadLine()
            {
                waiting = true;
                given.Wait();
                return next;
            }
        }

        /// <summary>What each `look` of a run printed, one frame an item, then what followed the last.</summary>
        public static string[] Frames(string output)
        {
            return output.Split("end of frame");
        }

        /// <summary>The frame that the last `look` of a run printed.</summary>
        public static string LastLook(string output)
        {
            int end = output.LastIndexOf("end of frame");
            Assert.True(end >= 0, "no look in: " + output);
            int start = output.LastIndexOf("end of frame", end - 1);
            return output.Substring(start < 0 ? 0 : start, end - (start < 0 ? 0 : start));
        }
    }
}
