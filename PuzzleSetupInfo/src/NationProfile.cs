/*
 * Holds one nation's story-mode state and one PuzzleInfoProfile per puzzle name that
 * NationContinent reports for that nation. CheckAndFixNationProfile rebuilds the record array to
 * match the current name list. It keeps old records whose names still appear, creates fresh
 * records for new names, and drops records for names no longer listed. IsNextNationAvailable tells
 * PlayerProfile whether this nation's progress unlocks the following one. ResetProgress clears the
 * state and every record.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace PuzzleSetupInfo
{    
    public class NationProfile
    {
        Nation nation;
        NationProfileState state;
        /// <summary>
        /// After CheckAndFixNationProfile, this holds one non-null record per listed puzzle name,
        /// in list order.
        /// </summary>
        PuzzleInfoProfile[] puzzlesInfo;

        public Nation Nation
        {
            get { return nation; }
            set { nation = value; }
        }

        public NationProfileState State
        {
            get { return state; }
            set { state = value; }
        }

        public PuzzleInfoProfile[] PuzzlesInfo
        {
            get { return puzzlesInfo; }
            set { puzzlesInfo = value; }
        }

        public NationProfile(Nation nation)
        {
            this.nation = nation;

            List<string> puzzleNames = NationContinent.GetPuzzleNamesInNation(nation);
            // The new array holds only nulls, so the repair pass below finds nothing to keep and
            // creates a fresh record for every name.
            puzzlesInfo = new PuzzleInfoProfile[puzzleNames.Count];

            CheckAndFixNationProfile();
        }

        /// <summary>
        /// Void construor - just for serialization, never call it.
        /// </summary>
        internal NationProfile()
        {
			// puzzlesInfo stays null here, so PuzzlesInfo must be assigned before
			// CheckAndFixNationProfile or any loop over the records runs.
			nation = Nation.UserPuzzles;
        }

        public PuzzleInfoProfile GetPuzzleProfile(string name)
        {
            // Returns the first record with a matching name, or null if none matches. The loop
            // expects every slot to be non-null.
            foreach (PuzzleInfoProfile puzzle in puzzlesInfo)
            {
                if (puzzle.PuzzleName == name)
                    return puzzle;
            }
            return null;
        }

        public void CheckAndFixNationProfile()
        {
            List<string> puzzleNames = NationContinent.GetPuzzleNamesInNation(nation);
            PuzzleInfoProfile[] oldInfo = puzzlesInfo;

            // A new array, so the search below reads every old record, none overwritten yet.
            puzzlesInfo = new PuzzleInfoProfile[puzzleNames.Count];

            for (int i = 0; i < puzzleNames.Count; ++i)
            {
                bool available = false;
                // The search stops at the first match, so later duplicates of a name in the old
                // array are dropped. Example: old [A, C], names [A, B] gives [A kept, B new], and
                // C is discarded.
                for (int j = 0; !available && j < oldInfo.Length; ++j)
                {
                    // The null check skips the empty slots left by the constructor's fresh array.
                    if (oldInfo[j] != null && oldInfo[j].PuzzleName == puzzleNames[i])
                    {
                        available = true;
                        puzzlesInfo[i] = oldInfo[j];
                    }
                }
                if (!available)
                {
                    puzzlesInfo[i] = new PuzzleInfoProfile(puzzleNames[i]);
                }
            }
        }

        /// <summary>
        /// Returns true once at least two puzzles are finished in story mode, or when all are
        /// finished. The second case covers nations with fewer than two puzzles, and an empty array
        /// also counts as all finished. Example: 2 of 5 finished gives true; 1 of 1 gives true; 1
        /// of 5 gives false.
        /// </summary>
        public bool IsNextNationAvailable()
        {
            int finished = 0;
            bool allFinished = true;
            foreach (PuzzleInfoProfile info in puzzlesInfo)
            {
                if (info.FinishedInStoryMode)
                    finished++;
                else
                    allFinished = false;
            }

            if (finished >= 2)
                return true;

            return allFinished;
        }

        /// <summary>
        /// Keeps the names and array length. Callers must recompute states afterwards, as
        /// PlayerProfile.RestartStoryMode does.
        /// </summary>
        public void ResetProgress()
        {
            state = NationProfileState.Inactive;

            for (int i = 0; i < puzzlesInfo.Length; i++)
            {
                puzzlesInfo[i].ResetPuzzleProfile();
            }
        }
    }
}
