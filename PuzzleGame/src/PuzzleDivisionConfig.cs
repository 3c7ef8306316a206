/*
 * Holds how a puzzle image is cut: how many pieces along each axis (default 2 by 2) and a random
 * margin for each axis (default 0.1).
 */
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
	public class PuzzleDivisionConfig
	{
		/// <summary>
		/// Each setter keeps the old value when given one out of range: counts must be above 0, and
		/// margins must be between 0 and 1 inclusive.
		/// </summary>
		public int NumDivisionsX
		{
			get { return numDivisionsX; }
			set 
			{ 
				if( value > 0 )
					numDivisionsX = value; 
			}
		}

		public int NumDivisionsY
		{
			get { return numDivisionsY; }
			set
			{
				if( value > 0 )
					numDivisionsY = value;
			}
		}

		public float RandomMarginX
		{
			get { return randomMarginX; }
			set
			{
				if( value >= 0 && value <= 1 )
					randomMarginX = value;
			}
		}

		public float RandomMarginY
		{
			get { return randomMarginY; }
			set
			{
				if( value >= 0 && value <= 1 )
					randomMarginY = value;
			}
		}

		private int numDivisionsX = 2;

		private int numDivisionsY = 2;

		private float randomMarginX = 0.1f;

		private float randomMarginY = 0.1f;
	}
}
