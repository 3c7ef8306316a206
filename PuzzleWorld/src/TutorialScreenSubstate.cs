/*
 * Keeps the puzzle session on a tutorial screen. Construction subscribes to the screen's quit
 * event and activates the screen, and Update forwards frames to it while it is active. Quitting
 * deactivates the screen and raises OnSubstateFinished, which PuzzleGameState answers by resuming
 * play.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PuzzleGame;
using GUI2D;

namespace PuzzleWorld
{
    public class TutorialScreenSubstate : IPuzzleGameSubstate
    {
        private Puzzle puzzle = null;
        private TutorialScreen tutorialScreen = null;

        #region Events

        public event OnPuzzleGameSubstateFinished OnSubstateFinished = null;

        #endregion

        #region Properties

        public virtual EPuzzleGameSubstate Substate
        {
            get { return EPuzzleGameSubstate.TutorialScreen; }
        }

        #endregion

        public TutorialScreenSubstate(Puzzle puzzle, TutorialScreen tutorialScreen)
        {
            this.puzzle = puzzle;
            this.tutorialScreen = tutorialScreen;

            RegisterCallbacks(true);

            this.tutorialScreen.Activate();
        }

        #region IPuzzleGameSubstate Members

        /// <summary>
        /// Unsubscribes here, so the handler is removed whenever PuzzleGameState replaces or clears
        /// this substate, whether or not the screen was quit.
        /// </summary>
        public virtual void UnloadResources()
        {
            RegisterCallbacks(false);
            this.puzzle = null;
            this.tutorialScreen = null;
        }

        public virtual void Update(float elapsedInSecs)
        {
            if (this.tutorialScreen.Active)
            {
                this.tutorialScreen.Update(elapsedInSecs);
            }
        }

        /// <summary>
        /// Empty because PuzzleGameState.Render draws the tutorial screen while it is active.
        /// </summary>
        public virtual void Render(float elapsedInSecs)
        {
        }

        #endregion

        #region Helper methods

        private void RegisterCallbacks(bool register)
        {
            if (register)
            {
                this.tutorialScreen.QuitTutorialScreen +=
                    new OnInGameEvent(OnScreenFinished);
            }
            else
            {
                this.tutorialScreen.QuitTutorialScreen -=
                    new OnInGameEvent(OnScreenFinished);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The PuzzleGameState handler calls SetSubstate(null), which runs UnloadResources on this
        /// object during the event call, so nothing here may use the fields after raising it.
        /// </summary>
        public void OnScreenFinished(object sender, EventArgs args)
        {
            this.tutorialScreen.Deactivate();

            if (OnSubstateFinished != null)
            {
                OnSubstateFinished(this, null);
            }
        }

        #endregion
    }
}
