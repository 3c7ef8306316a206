/*
 * Phases of the win screen, from fading to the image through showing stats to waiting to return.
 */
namespace PuzzleGame
{
    public enum WinPuzzleScreenStates
    {
        FadingToImage,
        ShowingStats,
        WaitingToGoBackToMenu
    }
}
