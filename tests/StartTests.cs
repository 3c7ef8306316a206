using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void PressingAOnTheStartScreenReachesTheMainMenu()
        {
            string storage = GameRun.NewStorage();
            string frame = GameRun.LastLook(GameRun.Play("wait 30;press A;wait 60;look;quit", storage));

            foreach (string button in new[] { "StoryMode", "SinglePuzzle", "Tutorials", "Options", "Exit" })
            {
                Assert.Contains("Buttons/en/" + button + "_", frame);
            }
            Assert.True(File.Exists(Path.Combine(storage, "Player1", "Player1_Profile.xml")));
        }
    
        [Fact]
        public void ADirectorSeesTheMainMenu()
        {
            int step = 0;
            string output = GameRun.Direct(game =>
            {
                step++;
                return step == 1 ? "press A" : step == 2 ? "wait 30" : step == 3 ? "look" : null;
            });
            Assert.Contains("Buttons/en/Exit_", GameRun.LastLook(output));
        }
    }
}
