/*
 * Value struct holding a loose piece's index, integer position and orientation.
 */
namespace PuzzleWorldMenu
{
    public struct PuzzleScreenLoosePieceDesc
    {
        public int pieceIndex;
        public int x;
        public int y;
        public float orientation;
    }
}
