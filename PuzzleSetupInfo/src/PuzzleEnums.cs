/*
 * Declares the piece-size and time scales, each listed from the first to the last step, and the
 * three story-mode levels that StoryModeDifficultyLevelsHelper maps onto them per continent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace PuzzleSetupInfo
{
    public enum PuzzlePiecesSize
    {
        Tiny,
        Small,
        Medium,
        Large,
        Huge,
    }

    public enum PuzzleTimeDifficulty
    {
        VeryEasy,
        Easy,
        Normal,
        Hard,
        VeryHard,
    }

	public enum StoryModeDifficultyLevel
	{
		Easy,
		Medium,
		Hard,
	}
}
