using System;
using System.IO;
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

        public static string Play(string commands, string storage = null)
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Environment.SetEnvironmentVariable("XNA_STORAGE_DIR", storage ?? NewStorage());
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(commands.Replace(";", "\n") + "\n"));
                Console.SetOut(output);
                typeof(PuzzleWorld.PuzzleWorldGame).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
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
