/*
 * Lays out the pieces still to be placed in rows of numPiecesPerRow. The focused row sits at
 * focusedLineHeight and every other row at unfocusedLineHeight, which lies below the screen
 * whenever the focused line is on it. Rows and slots come from list indices: piece i is in row i /
 * numPiecesPerRow, slot i % numPiecesPerRow, so removing a placed piece shifts the later ones
 * forward. Changing rowFocused starts a switch, which Update animates for TimeToSwitchRows seconds
 * before SetupPieces snaps every position; row changes are ignored while a switch runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    /*
     **************************** PieceServer ***********************************
     */
    public class PieceServer
    {
        private Puzzle puzzle;

        /// <summary>
        /// Length of the row-switch animation, in seconds.
        /// </summary>
        public const float TimeToSwitchRows = 0.5f;
        /// <summary>
        /// Pixels kept free at the right edge of the puzzle rectangle.
        /// </summary>
        public const int MarginSpace = 30;

        private int rowFocused;
        public int NumPiecesPerRow { get { return numPiecesPerRow; } internal set { numPiecesPerRow = value; } }
        public int RowFocused { get { return rowFocused; } set { rowFocused = value; } }

        /// <summary>
        /// Row that was focused before the current switch; it equals rowFocused when no switch is
        /// running.
        /// </summary>
        private int prevRow;
        private float movingTimer;
        public int PrevRow { get { return prevRow; } }
        protected bool SwitchingRows { get { return rowFocused != prevRow; } }


        private int numPiecesPerRow = 5;
        /// <summary>
        /// Slot of the focused piece within the focused row, or -1 for no focus.
        /// </summary>
        private int focusedPieceInRow = -1;
        
        /// <summary>
        /// Null when nothing is focused, or when the slot lies past the end of a partly filled last
        /// row.
        /// </summary>
        public PuzzlePiece FocusedPiece 
        { 
            get 
            {
                if (focusedPieceInRow < 0)
                {
                    return null;
                }

                int index = rowFocused * numPiecesPerRow + focusedPieceInRow;
                if (index >= piecesLeft.Count)
                {
                    return null;
                }

                return piecesLeft[index];
            }
        }

        public int PosInRowOfFocusedPiece { get { return focusedPieceInRow; } }

        /// <summary>
        /// Seconds since the focus last moved; the row and piece focus methods reset it.
        /// </summary>
        private float timeFocusingPiece;
        public float TimeFocusingPiece { get { return timeFocusingPiece; } }

        // view attributes
        private int focusedLineHeight;
        private int unfocusedLineHeight;

        private int minX;
        private int maxX;

        // left pieces data structure
        private List<PuzzlePiece> piecesLeft;

        public PieceServer(Puzzle puzzle, float topLineHeight, float bottomLineHeight) 
        {
            this.puzzle = puzzle;

            piecesLeft = new List<PuzzlePiece>(puzzle.Pieces);
            
            // The focused line sits midway between the two given heights, as fractions of screen
            // height. The unfocused line lies twice that line's distance from the bottom edge,
            // below the screen: 0.85 gives 1 + 2 × 0.15 = 1.3.
            float focusedY = 0.5f * (topLineHeight + bottomLineHeight);
            float unfocusedY = 1 + 2 * (1 - focusedY);            

            int pieceWidth, pieceHeight;
            pieceWidth = puzzle.PuzzleSize.Width / puzzle.SetupInfo.NumDivX;
            pieceHeight = puzzle.PuzzleSize.Height / puzzle.SetupInfo.NumDivY;

            // Half a piece height is subtracted so pieces are centered on each line.
            focusedLineHeight = (int)(puzzle.SetupInfo.ScreenSize.Height * focusedY - 0.5f * pieceHeight);
            unfocusedLineHeight = (int)(puzzle.SetupInfo.ScreenSize.Height * unfocusedY - 0.5f * pieceHeight);
                               
            minX = puzzle.PuzzleRect.Left;
            maxX = puzzle.PuzzleRect.Right - MarginSpace;

            // Each slot is 1.35 piece widths, so a 570-pixel span with 80-pixel pieces fits 570 /
            // 108 = 5 pieces. The span must fit at least one slot, because numPiecesPerRow is
            // later used as a divisor.
            int slotWidth = (int)(pieceWidth * 1.35f);
            numPiecesPerRow = (maxX - minX) / (slotWidth);

            focusedPieceInRow = 0;

            this.SetupPieces();
        }

        public void Update(float elapsedInSecs)
        {
            if (piecesLeft.Count <= 0)
            {
                return;
            }

            this.timeFocusingPiece += elapsedInSecs;

            if (SwitchingRows)
            {
                this.movingTimer += elapsedInSecs;
                if (this.movingTimer > TimeToSwitchRows)
                {
                    // Once prevRow catches up, SwitchingRows turns false, and SetupPieces puts
                    // every piece exactly on its line.
                    this.movingTimer = 0;
                    this.prevRow = this.rowFocused;
                    this.SetupPieces();
                }
                else
                {
                    // k goes from 0 to 1 over the switch. The previous row slides from the focused
                    // line to the unfocused one while the new row slides the other way; only Y
                    // changes.
                    float k = this.movingTimer / TimeToSwitchRows;
                    int prevY = (int)(focusedLineHeight * (1 - k) + unfocusedLineHeight * k);
                    int currY = (int)(focusedLineHeight * k + unfocusedLineHeight * (1 - k));

                    int min1 = (prevRow) * numPiecesPerRow;
                    // Taking the Min with Count keeps a partial or emptied row inside the list.
                    int max1 = Math.Min(piecesLeft.Count, (prevRow + 1) * numPiecesPerRow);
                    for (int i = min1; i < max1; i++)
                    {
                        piecesLeft[i].CurrPos = new Point(piecesLeft[i].CurrPos.X, prevY);
                    }

                    int min2 = (rowFocused) * numPiecesPerRow;
                    int max2 = Math.Min(piecesLeft.Count, (rowFocused + 1) * numPiecesPerRow);
                    for (int i = min2; i < max2; i++)
                    {
                        piecesLeft[i].CurrPos = new Point(piecesLeft[i].CurrPos.X, currY);
                    }
                }
            }
        }

        public void Render(float elapsedInSecs)
        {
        }

        public void SetupPieces()
        {
            if (piecesLeft.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < piecesLeft.Count; i++)
            {
                int j = i / numPiecesPerRow;
                int k = i % numPiecesPerRow;

                // Slots are spaced by an even share of the span rather than by slotWidth, so
                // leftover width is spread out: 570 / 5 gives 114 pixels between slots.
                int x = minX + ((maxX - minX) / numPiecesPerRow) * k;
                Point pos;

                if (j == rowFocused)
                {
                    pos = new Point(x, focusedLineHeight);
                }
                else
                {
                    pos = new Point(x, unfocusedLineHeight);
                }

                piecesLeft[i].SafePos = pos;
                piecesLeft[i].CurrPos = pos;
            }
        }

        public void PlacePieceCorrectly(PuzzlePiece piece)
        {
            piecesLeft.Remove(piece);

            // Removal shifts every later piece back one index, so with 5 per row the first piece
            // of row 1 moves into the last slot of row 0.
            this.SetupPieces();

            // If the focused row emptied, focus falls back one row; with no pieces left it stays on
            // the first.
            if (rowFocused > 0 && rowFocused * numPiecesPerRow >= piecesLeft.Count)
            {
                // prevRow still holds the old row, so this decrement starts a switch animation
                // toward the new row.
                rowFocused--;
            }
        }

        public void PlacePieceWrongly(PuzzlePiece piece)
        {
        }

        public void ShowPreviousRowOfPieces()
        {
            if (SwitchingRows)
            {
                return;
            }

            // Wraps from the first row to the last. The row count rounds up, so 12 pieces at 5 per
            // row give 3 rows and focus moves to row 2.
            if (rowFocused == 0)
            {
                int maxRows = piecesLeft.Count / numPiecesPerRow;
                maxRows = (piecesLeft.Count % numPiecesPerRow) == 0 ? maxRows : maxRows + 1;
                this.rowFocused = maxRows - 1;
            }
            else
            {
                this.rowFocused--;
            }

            timeFocusingPiece = 0;
        }

        public void ShowNextRowOfPieces()
        {
            if (SwitchingRows)
            {
                return;
            }

            int maxRows = piecesLeft.Count / numPiecesPerRow;
            maxRows = (piecesLeft.Count % numPiecesPerRow) == 0 ? maxRows : maxRows + 1;
            // The last row wraps back to the first.
            if (rowFocused == maxRows - 1)
            {
                this.rowFocused = 0;
            }
            else
            {
                this.rowFocused++;
            }

            timeFocusingPiece = 0;
        }

        public void FocusNextPieceInTheRow()
        {
            if (focusedPieceInRow < 0)
            {
                // if no piece has the focus in this row. Focus the first one
                focusedPieceInRow = 0;
            }
            else
            {
                int focusedIndex = rowFocused * numPiecesPerRow + focusedPieceInRow;
                // On the last piece of the list, which can sit mid-row in a partial last row,
                // focus wraps to slot 0. With 12 pieces at 5 per row, slot 1 of row 2 is index 11
                // and wraps.
                if (focusedIndex >= piecesLeft.Count - 1)
                {
                    focusedPieceInRow = 0;
                }
                else
                {
                    focusedPieceInRow = (focusedPieceInRow + 1) % numPiecesPerRow;
                }
            }

            timeFocusingPiece = 0;
        }

        public void FocusPrevPieceInTheRow()
        {
            // Counts the pieces actually in the focused row: 12 pieces at 5 per row leave 2 in row
            // 2.
            int numPiecesThisRow = Math.Min(numPiecesPerRow, piecesLeft.Count - rowFocused*numPiecesPerRow);
            if (focusedPieceInRow < 0)
            {
                // if no piece has the focus in this row. Focus the last one
                focusedPieceInRow = numPiecesThisRow - 1;
            }
            else
            {
                int focusedIndex = rowFocused * numPiecesPerRow + focusedPieceInRow;
                // Slot 0 wraps to the row's last piece. A slot past the end of the list, left over
                // after removals, also jumps there.
                if (focusedIndex >= piecesLeft.Count || focusedPieceInRow == 0)
                {
                    focusedPieceInRow = numPiecesThisRow - 1;
                }
                else
                {
                    focusedPieceInRow--;
                }
            }

            timeFocusingPiece = 0;
        }

        public void FocusNoPiece()
        {
            // -1 makes FocusedPiece return null; the next FocusNext or FocusPrev call then picks
            // the first or last piece of the row.
            focusedPieceInRow = -1;
        }

        public void FocusFirstPieceInRow() 
        {
            // With an empty list there is no piece to focus.
            if (this.piecesLeft.Count > 0)
            {
                focusedPieceInRow = 0;
            }
            else
            {
                focusedPieceInRow = -1;
            }
        }

        /// <summary>
        /// The list is set to null, so Update and SetupPieces must not run afterwards.
        /// </summary>
        public void UnloadResources()
        {
            this.puzzle = null;
            this.piecesLeft.Clear();
            this.piecesLeft = null;
        }
    }

}
