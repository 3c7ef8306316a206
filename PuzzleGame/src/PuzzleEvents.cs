/*
 * Names a piece's four sides and declares the delegate type for puzzle events.
 */
namespace PuzzleGame
{
    public enum PuzzlePieceSide
    {
        Top,
        Left,
        Right,
        Bottom
    }
    public delegate void OnPuzzleEvent(object sender, PuzzleEventArgs args);
}
