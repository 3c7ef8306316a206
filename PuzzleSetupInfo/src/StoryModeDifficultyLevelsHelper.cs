/*
 * Chooses piece size and time difficulty for a story-mode puzzle from the player's difficulty
 * level and the continent NationContinent gives for the nation. FillDifficultySettings handles a
 * null profile and hands off to one of three per-level tables. Each table starts from Medium
 * pieces and Normal time and overrides both per continent. Within a table, the values never move
 * back toward earlier enum values from Africa through Oceania. Each step up in level moves the
 * same continent further along both scales.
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
	public class StoryModeDifficultyLevelsHelper
	{
		public static void FillDifficultySettings(Nation nation, PlayerProfile playerProfile,
			out PuzzlePiecesSize piecesSize, out PuzzleTimeDifficulty time)
		{
			// With no profile, the result is Medium pieces and Normal time, the same as the
			// tables' default.
			if (playerProfile == null)
			{
				piecesSize = PuzzlePiecesSize.Medium;
				time = PuzzleTimeDifficulty.Normal;
				return;
			}

			// The continent is looked up once here, and the chosen table then switches on it.
			Continent continent = NationContinent.GetContinentByNation(nation);

			switch (playerProfile.DifficultyLevel)
			{
				case StoryModeDifficultyLevel.Easy:
					FillEasyDifficultySettings(continent, out piecesSize, out time);
					return;
				case StoryModeDifficultyLevel.Medium:
					FillMediumDifficultySettings(continent, out piecesSize, out time);
					return;
				case StoryModeDifficultyLevel.Hard:
					FillHardDifficultySettings(continent, out piecesSize, out time);
					return;
			}

			// Reached only when DifficultyLevel holds a value other than the three named levels.
			// The out parameters must still be assigned on this path.
			piecesSize = PuzzlePiecesSize.Medium;
			time = PuzzleTimeDifficulty.Normal;
		}

		private static void FillEasyDifficultySettings(Continent continent,
			out PuzzlePiecesSize piecesSize, out PuzzleTimeDifficulty time)
		{
			// Defaults come first because out parameters must be assigned on every path.
			// Continents with no case, such as UserPuzzles, keep them.
			piecesSize = PuzzlePiecesSize.Medium;
			time = PuzzleTimeDifficulty.Normal;

			switch (continent)
			{
				// The easiest pair in all three tables: Tiny pieces with VeryEasy time.
				case Continent.Africa:
					piecesSize = PuzzlePiecesSize.Tiny;
					time = PuzzleTimeDifficulty.VeryEasy;
					break;
				case Continent.America:
					piecesSize = PuzzlePiecesSize.Small;
					time = PuzzleTimeDifficulty.VeryEasy;
					break;
				case Continent.Asia:
					piecesSize = PuzzlePiecesSize.Small;
					time = PuzzleTimeDifficulty.Easy;
					break;
				case Continent.Europe:
					piecesSize = PuzzlePiecesSize.Medium;
					time = PuzzleTimeDifficulty.Easy;
					break;
				case Continent.Oceania:
					piecesSize = PuzzlePiecesSize.Medium;
					time = PuzzleTimeDifficulty.Normal;
					break;
			}
		}

		private static void FillMediumDifficultySettings(Continent continent,
			out PuzzlePiecesSize piecesSize, out PuzzleTimeDifficulty time)
		{
			// Same defaults as the Easy table, kept for unmatched continents.
			piecesSize = PuzzlePiecesSize.Medium;
			time = PuzzleTimeDifficulty.Normal;

			switch (continent)
			{
				// Example: a Medium-level player on an Africa nation gets Small pieces and Easy
				// time, one step along each scale from the Easy table.
				case Continent.Africa:
					piecesSize = PuzzlePiecesSize.Small;
					time = PuzzleTimeDifficulty.Easy;
					break;
				case Continent.America:
					piecesSize = PuzzlePiecesSize.Medium;
					time = PuzzleTimeDifficulty.Easy;
					break;
				case Continent.Asia:
					piecesSize = PuzzlePiecesSize.Medium;
					time = PuzzleTimeDifficulty.Normal;
					break;
				case Continent.Europe:
					piecesSize = PuzzlePiecesSize.Large;
					time = PuzzleTimeDifficulty.Normal;
					break;
				case Continent.Oceania:
					piecesSize = PuzzlePiecesSize.Large;
					time = PuzzleTimeDifficulty.Hard;
					break;
			}
		}

		private static void FillHardDifficultySettings(Continent continent,
			out PuzzlePiecesSize piecesSize, out PuzzleTimeDifficulty time)
		{
			// Same defaults again. In this table Africa also maps to this exact pair.
			piecesSize = PuzzlePiecesSize.Medium;
			time = PuzzleTimeDifficulty.Normal;

			switch (continent)
			{
				// Hard's easiest continent equals Medium's Asia entry and the default pair.
				case Continent.Africa:
					piecesSize = PuzzlePiecesSize.Medium;
					time = PuzzleTimeDifficulty.Normal;
					break;
				case Continent.America:
					piecesSize = PuzzlePiecesSize.Large;
					time = PuzzleTimeDifficulty.Normal;
					break;
				case Continent.Asia:
					piecesSize = PuzzlePiecesSize.Large;
					time = PuzzleTimeDifficulty.Hard;
					break;
				case Continent.Europe:
					piecesSize = PuzzlePiecesSize.Huge;
					time = PuzzleTimeDifficulty.Hard;
					break;
				// The top of both scales, Huge pieces with VeryHard time, appears only here.
				case Continent.Oceania:
					piecesSize = PuzzlePiecesSize.Huge;
					time = PuzzleTimeDifficulty.VeryHard;
					break;
			}
		}
	}
}
