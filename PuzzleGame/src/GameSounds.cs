/*
 * Holds as constants the file paths of the XACT audio engine, wave bank and sound bank, and the
 * cue names played for puzzle events.
 */
namespace PuzzleGame
{
	public class GameSounds
	{
		// the game audio engine
		public const string AudioEngineFilename = @"Content/Audio/PuzzleWorld.xgs";
		
		public const string WaveBankFilename = @"Content/Audio/Wave Bank.xwb";
		
		public const string SoundBankFilename = @"Content/Audio/Sound Bank.xsb";
		
		public const string RotatePieceSound = "Click";
		public const string PlacePieceCorrectlySound = "Correct";
		public const string PlacePieceWronglySound = "Wrong";
		/// <summary>
		/// Null rather than a cue name.
		/// </summary>
		public const string StartPuzzleSound = null;
		public const string FinishedPuzzleSound = "Applause";
		public const string TimeOverSound = "TimeFinished"; 
	}
}
