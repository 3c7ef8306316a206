using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GUI2D;


namespace PuzzleGame
{
	/// <summary>
	/// This class is the parent class used for creating the different types of help that the player can find within
	/// the puzzle game.
	/// </summary>
	public class PuzzleHelper
	{
		/// <summary>
		/// Is the total number of pieces for this helper in order to activate it.
		/// </summary>
		public int TotalSize
		{
			get { return totalSize; }
			protected set { totalSize = value; }
		}

		/// <summary>
		/// Raised when the helper gets triggered
		/// </summary>
		public event HelperEventDelegate HelperTriggeredEvent;

		/// <summary>
		/// Reference to the Puzzle object
		/// </summary>
		protected Puzzle puzzle;

		/// <summary>
		/// It counts the total number of pieces that have been correctly placed some time period.
		/// If points equals the number of pieces, the helper is ready to be used.
		/// </summary>
		private int points;

		/// <summary>
		/// Total number of points needed to activate the helper
		/// </summary>
		private int totalSize = 1;

		/// <summary>
		/// This is the texture of the image with the picture and help selector button on it
		/// </summary>
		protected Texture2D texture;

		/// <summary>
		/// This is the texture of the preview of the help once it's used
		/// </summary>
		protected Texture2D backgroundText;

		/// <summary>
		/// This is the texture of the button used to show if the user can use this help or not
		/// </summary>
		protected Texture2D buttonTexture;

		/// <summary>
		/// Color mask used over the images
		/// </summary>
		protected Color imageMask = Color.White;

		/// <summary>
		/// Color mask used over the image when the button to use the help is highlighted
		/// </summary>
		protected Color highlightedMask = Color.White;

		/// <summary>
		/// Variable used to identify if the helper has been used or not by the player. No need to paint it on screen.
		/// </summary>
		protected bool used;

		protected Vector2 pos = new Vector2(0, 0);

		/// <summary>
		/// The Helper duration. 
		/// -1 means the helper hasn't been activated.
		/// Value between HelperDuration and 0 the helper has been activated
		/// </summary>
		protected float timeRemaining = -1;

		/// <summary>
		/// The base constructor subscribes through the virtual RegisterCallbacks, so a subclass
		/// override runs before the subclass constructor body; overrides must only use members
		/// already set here, such as puzzle.
		/// </summary>
		public PuzzleHelper( Puzzle puzzle )
		{
			this.puzzle = puzzle;
			RegisterCallbacks( true );
		}

		/// <summary>
		/// Gets or sets the points of the helper. The points determine the completion of the helper
		/// </summary>
		public int Points
		{
			get { return points; }
			set { points = value; }
		}

		/// <summary>
		/// Computes and returns the completion percentage of the helper. Only used to paint the helper, not to
		/// trigger it since that's done through an event
		/// </summary>
		public float CompletionPercentage
		{
			// TotalSize starts at 1 and the setter is protected, so a subclass that sets it to 0
			// makes this divide by zero. Example: 6 of 15 points gives 0.4.
			get { return (float)points/TotalSize; }
		}

		/// <summary>
		/// Returns the helper's duration in seconds if supported by the helper itself. Only useful to change the value for
		/// specific type of helper rather than checking the instance of the object
		/// </summary>
		public virtual float HelperDuration
		{
			get { return 0; }
		}

		/// <summary>
		/// Gets or sets the time remaining for the helper to be used
		/// </summary>
		public float TimeRemaining
		{
			get { return timeRemaining; }
			internal set { timeRemaining = value; }
		}

		/// <summary>
		/// Gets or sets whether the helper can be used by the player or has already been used.
		/// </summary>
		public bool Used
		{
			get { return used; }
			// Assigning false still marks the helper as used, so this property can never bring a
			// helper back into use.
			internal set { used = true; }
		}

		/// <summary>
		/// Function to be called when a player has released a piece in a place that increases the combo count.
		/// The helper will acquire as many comboPoints as possible within the limit of points it supports.
		/// It returns the amount of comboPoints left once and adjusts its points balance based on the available comboPoints.
		/// </summary>
		/// <param name="comboPoints">Amount of points to be redistributed to helpers</param>
		/// <returns>The leftover points that need to be redistributed against other helpers that haven't been completed yet.</returns>
		public int AcquireComboPoints( int comboPoints )
		{
			// A used helper takes nothing, so every combo point passes on to the next helper.
			if ( used ) return comboPoints;
			if ( points >= TotalSize )	return comboPoints;
			points += comboPoints;
			if ( points > TotalSize )
			{
				// Overflow is handed back. Example: TotalSize 15, points 12, comboPoints 5 gives
				// points 17, so points is clamped to 15 and 2 is returned for other helpers.
				int remainingComboPoints = points - TotalSize;
				points = TotalSize;
				return remainingComboPoints;
			}
			// Every point was absorbed, so nothing is left for the remaining helpers.
			return 0;
		}

		/// <summary>
		/// Function called when the helper gets triggered
		/// </summary>
		public virtual void TriggerHelper()
		{
			// timeRemaining is set from HelperDuration before the event fires, so listeners
			// already see the helper running.
			timeRemaining = HelperDuration;
			// Resetting points stops the click and shoulder handlers from triggering it again,
			// since they require Points == TotalSize.
			Points = 0;
			Used = true;
			if ( HelperTriggeredEvent != null )	HelperTriggeredEvent( this );
		}

		/// <summary>
		/// Registers and unregisters the callbacks the helper is listening to
		/// </summary>
		/// <param name="register">True to register, false to unregister</param>
		public virtual void RegisterCallbacks( bool register )
		{
			if (register)	puzzle.SetupInfo.InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleased;
			else			puzzle.SetupInfo.InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleased;
		}

		/// <summary>
		/// Render method for the helper
		/// </summary>
		/// <param name="elapsedInSecs">Elapsed time in seconds since last invocation</param>
		/// <param name="highlight">If the helper has to be highlighted or not since it has been selected</param>
		public virtual void Render( float elapsedInSecs, bool highlight )
		{
			// Alpha of the picture. While active it fades from 255 down with the remaining time.
			// Before that it grows to at most 192 with completion and jumps to 255 only when full,
			// so a full helper stands out. Example: 50% gives 96.
			byte alpha = 0;
			// A base helper with HelperDuration 0 and timeRemaining at or above 0 divides by zero
			// here.
			if ( timeRemaining >= 0 )
				alpha = (byte)( 255.0f * ( timeRemaining / HelperDuration ) );
			else
				alpha = ( CompletionPercentage >= 1.0f ) ? (byte)255 : (byte)( 192.0f * CompletionPercentage );
			
			//Paint the background, let's just show the background image if the completion percentage is not complete
			//otherwise just show the main texture with a blend between the colours as the completion level increments towards 100%
			if ( ( backgroundText != null ) && ( alpha < 255 ) && !used )
			{
				Color CompletionMask = highlight ? new Color( highlightedMask.R, highlightedMask.G, highlightedMask.B, 255 ) : Color.White;
				puzzle.SpriteBatch.Draw( backgroundText, pos, CompletionMask );
			}

			// The masks are rebuilt only when alpha changes, to avoid a new Color every frame. The
			// imageMask RGB is forced back to white.
			if ( imageMask.A != alpha )
			{
				imageMask = new Color( 255, 255, 255, alpha );
			}
			if ( highlightedMask.A != alpha )
			{
				highlightedMask = new Color( highlightedMask.R, highlightedMask.G, highlightedMask.B, alpha );
			}

			Color mask = highlight ? highlightedMask : imageMask;
			puzzle.SpriteBatch.Draw( texture, pos, mask );

			if ( ( buttonTexture != null ) && !used )
			{
				if ( highlight )
				{
					Color buttonMask = new Color( 255,255,255, 255 );

					// The 48x48 button overlaps the picture's bottom-right corner, starting 40
					// pixels in from each edge.
					Rectangle buttonPosition = new Rectangle(
						(int)(pos.X + texture.Width - 40f),
						(int)(pos.Y + texture.Height - 40f),
						48, 48
					);
					puzzle.SpriteBatch.Draw( buttonTexture, buttonPosition, buttonMask );
				}
			}
		}

		/// <summary>
		/// Unloads the resources used by the helper
		/// </summary>
		public virtual void UnloadResources()
		{
			// Unsubscribe first, while puzzle is still set, because the handlers are reached
			// through puzzle.
			RegisterCallbacks( false );
			backgroundText	= null;
			buttonTexture	= null;
			puzzle			= null;
			texture			= null;
		}

		/// <summary>
		/// Update method for the helper. Sets the time remaining on the helper if needed
		/// </summary>
		public virtual void Update( float elapsedInSecs )
		{
		}

		/// <summary>
		/// Left mouse button release callback. Useful to check if the player is clicking over the help. This makes
		/// the helper gets activated.
		/// </summary>
		/// <param name="sender">The object invoking the callback</param>
		/// <param name="args">The mouse arguments used to compute the position of the click event</param>
		public void OnLeftMouseButtonReleased( object sender, MouseEventArgs args )
		{
			// Only an exactly full helper reacts. AcquireComboPoints never lets points go past
			// TotalSize, so equality means ready.
			if ( Points == TotalSize )
			{
				// The hit test uses the picture size with exclusive right and bottom edges. The
				// texture must still be loaded, so unregister before UnloadResources clears it.
				bool clickInsideBounds = (args.X >= (int)pos.X) && (args.Y >= (int)pos.Y) && (args.X < (int)pos.X + texture.Width) && (args.Y < (int)pos.Y + texture.Height);
				if ( clickInsideBounds )
				{
					TriggerHelper();
				}
			}
		}
	}
}
