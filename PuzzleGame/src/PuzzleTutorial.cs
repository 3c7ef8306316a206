#region File Description
//-----------------------------------------------------------------------------
// PuzzleTutorial.cs
//
// A custom puzzle for the puzzlen tutorial. Differs from regular puzzles, but contains all information publicly.
//-----------------------------------------------------------------------------
#endregion

using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PuzzleSetupInfo;
using PuzzleWorldMenu;

namespace PuzzleGame
{
    /// <summary>
    /// Tutorial puzzle. It lets the tutorial put the hints into a ready or used state directly, and
    /// it records which hints the player has triggered.
    /// </summary>
    public class PuzzleTutorial : Puzzle
    {
        #region Fields
        // The state of the tutorial.
        private TutorialState tutorialState;
        // Whether or not the helper to rotate all pieces to match was triggered.
        private bool rotationHelperTriggered = false;
        // Whether or not the helper to color all pieces was triggered.
        private bool colorHelperTriggered = false;
        // Whether or not the helper to position all pieces was triggered.
        private bool positionHelperTriggered = false;

        #endregion

        #region Properties
        /* Gets the tutorial state. */
        public TutorialState TutorialState
        {
            get { return tutorialState; }
        }

        /* Gets whether or not the rotation helper was triggered. */
        public bool RotationHelperTriggered
        {
            get { return rotationHelperTriggered; }
        }

        /* Gets whether or not the color helper was triggered. */
        public bool ColorHelperTriggered
        {
            get { return colorHelperTriggered; }
        }

        /* Gets whether or not the position helper was triggered. */
        public bool PositionHelperTriggered
        {
            get { return positionHelperTriggered; }
        }

        #endregion

        #region Constructors and Initialization
        /* Constructor. */
        public PuzzleTutorial(PuzzleGameSetupInfo setupInfo, LoadingProgress loadingProgress)
            : 
            base(setupInfo, loadingProgress)
        {
            // Register callbacks related to the state of the tutorial.
            rotationHelper.HelperTriggeredEvent += new HelperEventDelegate(OnRotationHelperTriggered);
            imageHelper.HelperTriggeredEvent += new HelperEventDelegate(OnColorHelperTriggered);
            positionHelper.HelperTriggeredEvent += new HelperEventDelegate(OnPositionHelperTriggered);
        }
        #endregion

        #region Helper Methods
        /* Reset pieces. */
        public void ResetPieces()
        {
            // Reset pieces to be loose.
            foreach (PuzzlePiece piece in pieces)
                piece.IsFixed = false;
            // None is in place now, or Update would end the puzzle after enough retries.
            numPiecesInPlace = 0;

            // Reset piece server.
            Vector2 divisionSize = new Vector2(PuzzleScreenSize.X / divisionConfig.NumDivisionsX, PuzzleScreenSize.Y / divisionConfig.NumDivisionsY);
            // The loose-piece band is widened by one division height, measured as the puzzle
            // screen size divided by the division count.
            pieceServer = new PieceServer(this, minYForLoosePieces, maxYForLoosePieces + divisionSize.Y);
        }

        /* Set all non locked pieces to the given rotation. */
        public void SetAllPiecesToRotation(int rotation)
        {
            // Rotate the loose pieces.
            foreach (PuzzlePiece piece in pieces)
            {
                if (!piece.IsFixed)
                    piece.Orientation = rotation;
            }
        }

        /* Set Rotation Helper Ready. */
        public void SetRotationHelperReady()
        {
            // Giving the hint its full TotalSize points meets the points condition needed to
            // trigger it.
            rotationHelper.Points = rotationHelper.TotalSize;
         }

        /* Set Color Helper Ready. */
        public void SetColorHelperReady()
        {
            imageHelper.Points = imageHelper.TotalSize;
        }

        /* Set Position Helper Ready. */
        public void SetPositionHelperReady()
        {
            positionHelper.Points = positionHelper.TotalSize;
        }

        /* Set Rotation Helper Used. */
        public void SetRotationHelperUsed()
        {
            rotationHelper.Used = true;
            rotationHelper.TimeRemaining = 0;
        }

        /* Set Color Helper used. */
        public void SetColorHelperUsed()
        {
            imageHelper.Used = true;
            imageHelper.TimeRemaining = 0;
            // An update of zero seconds applies the expired state immediately instead of waiting
            // for the next frame.
            imageHelper.Update(0.0f);
        }

        /* Set Position Helper Used. */
        public void SetPositionHelperUsed()
        {
            positionHelper.Used = true;
            // A small positive time remains, so the next Update still runs once before the hint
            // reaches the expired branch.
            positionHelper.TimeRemaining = 0.1f;
        }

        /* Reset Puzzle Color Masks. */
        public void ResetPuzzleColorMasks()
        {
            byte alpha = 0;
            // The puzzle mask is made fully transparent black and the pieces are drawn unmasked.
            puzzleMask = new Color(alpha, alpha, alpha, alpha);
            puzzlePiecesMask = Color.White;
            puzzlePiecesMask = Color.White;
        }
        #endregion

        #region Callbacks
        /* OnRotationHelperTriggered. */
        public void OnRotationHelperTriggered(object sender)
        {
            rotationHelperTriggered = true;
        }

        /* OnColorHelperTriggered. */
        public void OnColorHelperTriggered(object sender)
        {
            colorHelperTriggered = true;
        }

        /* OnPositionHelperTriggered. */
        public void OnPositionHelperTriggered(object sender)
        {
            positionHelperTriggered = true;
        }
        #endregion
    }
}
