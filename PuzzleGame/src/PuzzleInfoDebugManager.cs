using PuzzleGame;
using GUI2D;

namespace PuzzleGame
{
	/// <summary>
	/// Debugging show the contents of a puzzle (which pieces are in the puzzle in grid and real position
	/// </summary>
	public class PuzzleInfoDebugManager
	{
		InputManager inputManager = null;
		Puzzle puzzle = null;
		
		#region construction
		public PuzzleInfoDebugManager(InputManager inputManager, Puzzle puzzle)
		{
			this.inputManager = inputManager;
			this.puzzle = puzzle;
			RegisterCallbacks();
		}
		
		void RegisterCallbacks()
		{
		}
		
		/// <summary>
		/// Drops both references; call when the puzzle it was built for goes away.
		/// </summary>
		public void UnloadResources()
		{
			puzzle = null;
			inputManager = null;
		}
		#endregion

		
		#region input callback handlers
		// occurs when we release a keyboard key
		public virtual void OnKeyReleased(object sender, KeyEventArgs args)
		{
		}
		
		// occurs when we release a R3 game pad button
		public virtual void OnR3GamePadButtonReleased(object sender, GamePadEventArgs args)
		{	
		}
		#endregion
	}
}
