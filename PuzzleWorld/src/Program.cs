using System;
using Microsoft.Xna.Framework;

namespace PuzzleWorld
{
#if WINDOWS || XBOX
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			try
			{
				using (PuzzleWorldGame game = new PuzzleWorldGame())
				{
					game.Run();
				}
			}
			catch (Exception e)
			{
				using (ErrorReportGame game = new ErrorReportGame(e))
				{
					game.Run();
				}
			}			
		}
	}
#endif
}
