/*
 * Declares the menu screen identifiers, the continents that group nations, and the display states
 * a nation profile can take. Among those states, PlayerProfile itself only ever assigns Inactive,
 * Unselected and Finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace PuzzleSetupInfo
{
	public enum PuzzleMenuScreenType
	{
		NoScreen,
		MainMenu,
		Options,
		SinglePuzzleGame,
		StoryModePuzzleGame,
		OnlineSetup,
		CreateOnlineGame,
		JoinOnlineGame,
		WaitForClientOnline,
		ConnectingToServerOnline,
		ChooseProfile,
		StartScreen,
		PlaySinglePuzzleGame,
		PlayStoryModePuzzleGame,
		PlayTutorialGame,
		PlayOnlineGame,
		ExitGame,
	}

	public enum Continent
	{
		Africa,
		America,
		Asia,
		Europe,
		Oceania,
		/// <summary>
		/// No case in StoryModeDifficultyLevelsHelper handles this value, so it falls back to
		/// Medium pieces and Normal time.
		/// </summary>
		UserPuzzles,
	}

	/// <summary>
	/// Values are spaced 16 apart instead of counting up by one.
	/// </summary>
	public enum NationProfileState
	{
		Inactive = 0,
		ShowingDown = 16,
		Unselected = 32,
		ShowingUp = 48,
		Focused = 64,
		Selected = 80,
		Finished = 96,
		FocusedAndSelected = 112,
		NotSelectable = 128,
	}
}
