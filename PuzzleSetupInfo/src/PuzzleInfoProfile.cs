/*
 * Records one puzzle's progress for a player: its name, best score, availability and story-mode
 * completion. NationProfile finds records by name, and PlayerProfile updates the score and both
 * flags. ResetPuzzleProfile returns everything except the name to the starting values.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace PuzzleSetupInfo
{
    public class PuzzleInfoProfile 
    {
        string puzzleName;
        /// <summary>
        /// -1 means no score has been recorded. Any result of 0 or more replaces it in
        /// PlayerProfile.UpdateFromPuzzleResults.
        /// </summary>
        int bestScore = -1;
        bool availableInStoryMode = false;
        bool finishedInStoryMode = false;

        public string PuzzleName
        {
            get { return puzzleName; }
            set { puzzleName = value; }
        }

        public int BestScore
        {
            get { return bestScore; }
            set { bestScore = value; }
        }

        public bool Available
        {
            get { return availableInStoryMode; }
            set { availableInStoryMode = value; }
        }

        public bool FinishedInStoryMode
        {
            get { return finishedInStoryMode; }
            set { finishedInStoryMode = value; }
        }

        public PuzzleInfoProfile(String name)
        {
            puzzleName = name;
        }

		/// <summary>
		/// Void construor - just for serialization, never call it.
		/// </summary>
		internal PuzzleInfoProfile()
		{
			// With a null name, GetPuzzleProfile and the repair pass match this record to no
			// puzzle until PuzzleName is set.
			puzzleName = null;
		}

        /// <summary>
        /// The name is kept, so the record still matches its puzzle after a reset.
        /// </summary>
        public void ResetPuzzleProfile()
        {
            bestScore = -1;
            availableInStoryMode = false;
            finishedInStoryMode = false;
        }
    }
}
