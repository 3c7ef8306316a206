/*
 * Carries the time left, puzzle stats and combo manager to handlers.
 */
namespace PuzzleGame
{
	public class PuzzleEventArgs
	{
		public float timeRemaining;
		public PuzzleStats puzzleStats;
		public ComboManager comboManager;
	}
}
