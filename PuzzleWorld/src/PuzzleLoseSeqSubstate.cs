/*
 * Holds the puzzle session in its losing phase. The constructor subscribes to the lose screen's
 * quit event and activates that screen, and Update forwards frames to it while it is active.
 * Dismissing the screen deactivates it, unsubscribes and raises OnSubstateFinished, which
 * PuzzleGameState answers by recording the loss and ending the session.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GUI2D;

namespace PuzzleWorld
{
    public class PuzzleLoseSeqSubstate : IPuzzleGameSubstate
    {
        private PuzzleGame.Puzzle puzzle = null;
        private PuzzleGame.LosePuzzleScreen losePuzzleScreen = null;

        #region Events

        public event OnPuzzleGameSubstateFinished OnSubstateFinished = null;

        #endregion

        #region Properties

        public virtual EPuzzleGameSubstate Substate
        {
            get { return EPuzzleGameSubstate.LoseSequence; }
        }

        #endregion

        #region Constructor

        public PuzzleLoseSeqSubstate(PuzzleGame.Puzzle puzzle, PuzzleGame.LosePuzzleScreen losePuzzleScreen)
        {
            this.puzzle = puzzle;
            this.losePuzzleScreen = losePuzzleScreen;

            RegisterCallbacks(true);

            this.losePuzzleScreen.Activate();
        }

        #endregion

        #region IPuzzleGameSubstate Members

        /// <summary>
        /// Drops the references only; the quit-event subscription is removed in OnQuitLoseScreen,
        /// not here.
        /// </summary>
        public virtual void UnloadResources()
        {
            this.puzzle = null;
            this.losePuzzleScreen = null;
        }

        public virtual void Update(float elapsedInSecs)
        {
            if (this.losePuzzleScreen.Active)
            {
                this.losePuzzleScreen.Update(elapsedInSecs);
            }
        }

        /// <summary>
        /// Empty because PuzzleGameState.Render draws the lose screen itself whenever it is active.
        /// </summary>
        public virtual void Render(float elapsedInSecs)
        {
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Deactivation and unsubscribing happen only while the screen is still active, so a
        /// repeated quit does not deactivate it twice; the finish event is raised either way, with
        /// null arguments.
        /// </summary>
        public void OnQuitLoseScreen(object sender, EventArgs args)
        {
            if (this.losePuzzleScreen.Active)
            {
                this.losePuzzleScreen.Deactivate();
                RegisterCallbacks(false);
            }

            if (OnSubstateFinished != null)
            {
                OnSubstateFinished(this, null);
            }
        }

        #endregion


        #region Helper methods

        private void RegisterCallbacks(bool register)
        {
            if (register)
            {
                this.losePuzzleScreen.QuitLoseScreenEvent +=
                    new PuzzleGame.OnInGameEvent(OnQuitLoseScreen);
            }
            else
            {
                this.losePuzzleScreen.QuitLoseScreenEvent -=
                    new PuzzleGame.OnInGameEvent(OnQuitLoseScreen);
            }
        }

        #endregion
    }
}
