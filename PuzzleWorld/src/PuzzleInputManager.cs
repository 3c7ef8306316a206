/*
 * Extends the GUI2D input manager so that each update first takes the active player index from the
 * game's profile manager, then runs the base input update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PuzzleSetupInfo;


namespace PuzzleWorld
{
    //Dec 5 2009 input manager for puzzle world input, with game objects
    public class PuzzleInputManager: GUI2D.InputManager
    {
        //input classes
        PuzzleWorldGame game;
        public PuzzleWorldGame Game
        {
            get { return game; }
        }
        public PuzzleInputManager(PuzzleWorldGame game, Rectangle gameRect)
            : base(gameRect)
        {
            this.game = game;
        }
        public override void Update(float elapsedInSecs)
        {
            // The cast requires the profile manager to be an XboxProfileManager; the index is set
            // before base.Update runs.
            XboxProfileManager profileMan = (XboxProfileManager)game.ProfileManager;
            this.activePlayerIndex = profileMan.ActivePlayerIndex;

            base.Update(elapsedInSecs);
        }
        public void UpdateSize()
        {
        }
    }
}
