/*
 * Lists the nations in blocks of explicit values starting at 0, 16, 32, 48 and 64, with None at -1
 * and UserPuzzles at 80.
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
	public enum Nation
	{
		None = -1,
		Kenia,
		SouthAfrica,
		Egypt,
		Madagascar,
		Morocco,

		USA = 16,
		Canada,
		Mexico,
		/// <summary>
		/// Explicit value skips 19, so no nation has that value.
		/// </summary>
		Cuba = 20,
		Argentina,
		Brazil,

		Japan = 32,
		China,
		Thailand,
		India,
		Turkey,
		Russia,

		Spain = 48,
		France,
		Italy,
		UnitedKingdom,
		Germany,
		Greece,
		Sweeden,
		Austria,
		Netherlands,
		Switzerland,

		Australia = 64,
		NewZealand,
		Polynesia,
		Fiji,

		UserPuzzles = 80,
	}
}
