/*
 * Tracks one puzzle's progress: the piece total and starting time are fixed at construction, while
 * callers update the placed and wrong-placement counts through setters.
 */
using PuzzleSetupInfo;

namespace PuzzleGame
{
	public class PuzzleStats
	{
		private int totalNumOfPieces;
		private float initialTime;
		private int numPiecesInPlace;
		private int numWrongPiecePlacements;
		
		public int TotalNumOfPieces{ get{ return totalNumOfPieces; } }
		
		public float InitialTime{ get{ return initialTime; } }
		
		public int NumPiecesInPlace{ get{ return numPiecesInPlace;}
									set{ numPiecesInPlace = value; } }
		/// <summary>
		/// Computed on each read, e.g. 20 pieces with 15 in place gives 5; nothing clamps it below
		/// zero.
		/// </summary>
		public int NumPiecesToPlace{ get{ return totalNumOfPieces - numPiecesInPlace; } }
		
		public int NumWrongPiecePlacements{ get{return numWrongPiecePlacements;}
											set{numWrongPiecePlacements = value;} }
		
		// ctor
		public PuzzleStats(int totalNumOfPieces, float initialTime)
		{
			this.totalNumOfPieces = totalNumOfPieces;
			this.initialTime = initialTime;
		}
	}
}
