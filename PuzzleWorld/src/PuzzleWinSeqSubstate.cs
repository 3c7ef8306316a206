/*
 * Runs the win screen after a solved puzzle. The constructor hooks the screen's quit event,
 * activates the screen, computes the score, and records and saves it in the active profile. Update
 * forwards frames to the win screen while it is active. When the screen raises its quit event,
 * OnQuitWinScreen deactivates it, unhooks the handlers and raises OnSubstateFinished so the owner
 * can move on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using PuzzleSetupInfo;
using PuzzleGame;
using GUI2D;
using PuzzleWorldMenu;

namespace PuzzleWorld
{
    /// <summary>
    /// Jun 28 2011 win puzzle substate, shows the win screen and waits for it to be closed
    /// </summary>
    public class PuzzleWinSeqSubstate: IPuzzleGameSubstate
    {
        public const float FadeInTime = 2f;               
        
        private PuzzleGame.Puzzle puzzle;
        private PuzzleGame.WinPuzzleScreen winPuzzleScreen;         
        private float timeFading = 0;

        //Feb 20
        private bool showWinScreen = false;
        /// <summary>
        /// Set once in the constructor from the puzzle's own score calculation and exposed through
        /// Score.
        /// </summary>
        private int score = 0;
              
        //events
        private event OnPuzzleGameSubstateFinished onSubstateFinished;
        
        public virtual EPuzzleGameSubstate Substate
        {
            get { return EPuzzleGameSubstate.WinSequence; }
        }        
        public float TimeFading
        {
            get { return timeFading; }
        }
        public bool ShowWinScreen
        {
            get { return showWinScreen; }
        }
        public int Score
        {
            get { return score; }
        }

        public PuzzleWinSeqSubstate(PuzzleGame.Puzzle puzzle,
                                    PuzzleGame.WinPuzzleScreen winPuzzleScreen)
        {
            this.puzzle = puzzle;
            this.winPuzzleScreen = winPuzzleScreen;
            // Needs winPuzzleScreen assigned first, since RegisterCallbacks subscribes to its quit
            // event without a null check.
            RegisterCallbacks(true);
            winPuzzleScreen.Activate();

            CalculateScore();

            //Feb 20 2011 Score is calculated here it was confusing in puzzle playing substate
            PlayerProfile profile = puzzle.SetupInfo.ActiveProfile;
            // With no active profile the score is computed but not stored.
            if (profile != null)
            {
                profile.UpdateFromPuzzleResults(puzzle.SetupInfo.Nation,
                    puzzle.SetupInfo.PuzzleName,
                    score,
                    puzzle.SetupInfo.IsWorldTourPuzzle);

                profile.SaveProfile();
            }
        }

        public event OnPuzzleGameSubstateFinished OnSubstateFinished
        {
            add { onSubstateFinished += value; }
            remove { onSubstateFinished -= value; }
        }

        public virtual void UnloadResources()
        {
            RegisterCallbacks(false);
            puzzle = null;
            winPuzzleScreen = null;
        }
        public virtual void Update(float elapsedInSecs)
        {
            // Frames stop reaching the win screen once OnQuitWinScreen deactivates it.
            if (winPuzzleScreen.Active)
            {
                winPuzzleScreen.Update(elapsedInSecs);
            }
        }
        public virtual void Render(float elapsedInSecs)
        {
        }

        //Feb 20 2011 calculate the score for this puzzle
        void CalculateScore()
        {
            int numCells, numCompleted, numBonus;
            // Only the total is kept; the cell, completion and bonus counts are discarded.
            score = puzzle.CalculateScore(out numCells, out numCompleted, out numBonus);
        }

        public virtual void OnMouseLeftButtonRelease(object sender, MouseEventArgs args)
        {
        }

        public void OnQuitWinScreen(object sender, EventArgs args)
        {
            // Deactivation and unsubscribing happen only while the screen is still active, but the
            // finish event is raised either way.
            if (winPuzzleScreen.Active)
            {
                winPuzzleScreen.Deactivate();
                RegisterCallbacks(false);
            }

            if (onSubstateFinished != null)
            {
                onSubstateFinished(this, null);
            }
        }

        //Jun 28 2011 register or unregister callbacks
        void RegisterCallbacks(bool register)
        {
            // Both branches dereference puzzle and winPuzzleScreen, so UnloadResources calls this
            // before clearing them.
            if (register)
            {
                winPuzzleScreen.QuitWinScreenEvent += OnQuitWinScreen;
                puzzle.SetupInfo.InputManager.LeftMouseButtonReleasedEvent += OnMouseLeftButtonRelease;
            }
            else
            {
                winPuzzleScreen.QuitWinScreenEvent -= OnQuitWinScreen;
                puzzle.SetupInfo.InputManager.LeftMouseButtonReleasedEvent -= OnMouseLeftButtonRelease;
            }
        }


    }
}
