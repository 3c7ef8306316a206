/*
 * Tells whether a piece edge has no appendix, one sticking outward, or one cut inward.
 */
namespace PuzzleGame
{
    public enum PuzzleAppendixType
    {
        NoAppendix,
        Outside,
        Inside
    }
}
