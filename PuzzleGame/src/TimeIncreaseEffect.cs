using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
	/// <summary>
	/// Floating text showing a time bonus, such as "+5"; it drifts by its velocity and blends from
	/// the initial color to the final color over its lifetime.
	/// </summary>
	public class TimeIncreaseEffect
	{
		// the default velocity of the effect
		public static Vector2 DefaultVelocity = new Vector2(0, 0.1f);
		
		public const float DefaultTotalTime = 2.0f;
		
		// the puzzle controlling this effect
		private Puzzle puzzle;
		
		// the seconds increased shown by this effect
		private int secsIncreased;
		
		// the current position of the effect
		private Vector2 pos;
		
		// the velocity of the effect
		private Vector2 vel = DefaultVelocity;
		
		// the remaining time for this effect to last
		private float timeRemaining;
		
		// the total time this effect lasted
		private float totalTime;
		
		// the initial color this effect will show
		public Color initialColor = Color.Yellow;
		
		// the final color this effect will show
		public Color finalColor = new Color(255, 0, 0, 0);
		
		// the font index showing this effect will use
		private int effectFontIndex;
		
		// the event called when the effect has finished its real-time lifetime
		public event OnTimeIncreaseEffectEvent EffectFinished;
		
		public Puzzle Puzzle{ get{ return puzzle; } }
		
		public int SecsIncreased{ get{ return secsIncreased; } }
		
		public float TotalTime{ get{ return totalTime; } }
		
		public Vector2 Pos{ get{ return pos; }
							set{ pos = value; } }
		
		public float TimeRemaining{ get{ return timeRemaining; }
									set{ timeRemaining = value; } }
		
		public int EffectFontIndex{ get{ return effectFontIndex; }
									set{ effectFontIndex = value; } }
		
		public Vector2 Vel{ get{ return vel; }
							set{ vel = value; } } 
		
		public Color InitialColor{ get{ return initialColor; }
							set{ initialColor = value; } }
		
		public Color FinalColor{ get{ return finalColor; }
							set{ finalColor = value; } }
		public bool HasEffectFinished{ get{ return timeRemaining <= 0.0f; } }
		
		public TimeIncreaseEffect(Puzzle puzzle, int secsIncreased, Vector2 initialPos, int effectFontIndex,
				Color initialColor, Color finalColor)
		{
			this.puzzle = puzzle;
			this.secsIncreased = secsIncreased;
			this.pos = initialPos;
			this.initialColor = initialColor;
			this.finalColor = finalColor;
			this.timeRemaining = DefaultTotalTime;
			this.totalTime = DefaultTotalTime;
			this.effectFontIndex = effectFontIndex;
		}
		
		/// <summary>
		/// Uses the default Yellow and transparent red colors; a timeToLast of zero or less makes
		/// the effect finished at once and keeps Render from dividing by zero.
		/// </summary>
		public TimeIncreaseEffect(Puzzle puzzle, int secsIncreased, Vector2 initialPos, int effectFontIndex, float timeToLast)
		{
			this.puzzle = puzzle;
			this.secsIncreased = secsIncreased;
			this.pos = initialPos;
			this.timeRemaining = timeToLast;
			this.totalTime = timeToLast;
			this.effectFontIndex = effectFontIndex;
		}
		
		public TimeIncreaseEffect(Puzzle puzzle, int secsIncreased, Vector2 initialPos, int effectFontIndex)
		{
			this.puzzle = puzzle;
			this.secsIncreased = secsIncreased;
			this.pos = initialPos;
			this.timeRemaining = DefaultTotalTime;
			this.totalTime = DefaultTotalTime;
			this.effectFontIndex = effectFontIndex;
		}

		public void Update(float elapsedInSecs)
		{
			if (timeRemaining <= 0.0f)
				return ;
			
			timeRemaining -= elapsedInSecs;
			
			// Clamped to zero and the finish event raised once, because later calls return early.
			if (timeRemaining <= 0.0f)
			{
				timeRemaining = 0.0f;
				if (EffectFinished != null)
					EffectFinished(this);
			}
			else
			{	// update position
				pos += elapsedInSecs * vel;
			}
		}
		
		public void Render()
		{
			if (timeRemaining <= 0.0f)
				return;
			
			// t goes from 1 down to 0, so the color moves from initialColor to finalColor; at half
			// time each channel is the average of the two.
			float t = timeRemaining / totalTime;
			
			string textEffect = (secsIncreased >= 0 ? "+" + secsIncreased.ToString() : secsIncreased.ToString());
			
			// calculate color
			byte r = (byte) Math.Round(initialColor.R * t + finalColor.R * (1.0f - t));
			byte g = (byte) Math.Round(initialColor.G * t + finalColor.G * (1.0f - t));
			byte b = (byte) Math.Round(initialColor.B * t + finalColor.B * (1.0f - t));
			byte a = (byte) Math.Round(initialColor.A * t + finalColor.A * (1.0f - t));
			
			Color finalTextColor = new Color(r, g, b, a);
			
			// get size of string in current font
			int x, y;
			// The text width is subtracted, so pos.X marks the right edge of the text.
			x = (int)(Math.Round((puzzle.SetupInfo.ScreenSize.Width * pos.X)))
				- (int)(puzzle.EffectsFonts[effectFontIndex].MeasureString(textEffect).X);
			y = (int)(Math.Round((puzzle.SetupInfo.ScreenSize.Height * pos.Y)));
			
			puzzle.SpriteBatch.DrawString(puzzle.EffectsFonts[effectFontIndex], textEffect, new Vector2(x, y), finalTextColor);
		}
	}
}
