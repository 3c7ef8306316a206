/*
 * Holds one player's name, story difficulty level and a NationProfile for every value in
 * NationContinent.NationValues, kept in that order. The order matters because UpdateNationStates
 * unlocks nations one after another down the array. Puzzle results enter through
 * UpdateFromPuzzleResults, which writes the matching PuzzleInfoProfile and then recomputes every
 * nation's state and puzzle availability. CheckAndFixProfile and RestartStoryMode also end with
 * that recompute. Saving and the trial check go through the IProfileManager given at construction,
 * which the serialization constructor leaves null.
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
    /// <summary>
    /// Describes the local active player profile container for XBox.
    /// </summary>
    public class PlayerProfile
    {
        /// <summary>
        /// Used by SaveProfile and HasFinishedStoryMode. Both calls need this set, which after the
        /// serialization constructor happens only through Manager.
        /// </summary>
        IProfileManager manager;

        string name;

        /// <summary>
        /// One entry per NationValues item, in that order. Each entry's position decides whether
        /// its nation is reachable.
        /// </summary>
        NationProfile[] nationsProfile;

		StoryModeDifficultyLevel difficultyLevel;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public NationProfile[] NationsProfile
        {
            get { return nationsProfile; }
            set { nationsProfile = value; }
        }

		public StoryModeDifficultyLevel DifficultyLevel
		{
			get { return difficultyLevel; }
			set { difficultyLevel = value; }
		}

		internal IProfileManager Manager
		{
			get { return manager; }
			set { manager = value; }
		}		

        public PlayerProfile(IProfileManager manager, String name)
        {
            this.manager = manager;
            this.name = name;            
            // NationValues is a plain Array, so each element is read with GetValue and cast back
            // to Nation.
            Array nations = NationContinent.NationValues;
            nationsProfile = new NationProfile[nations.Length];
            for (int i = 0; i < nationsProfile.Length; ++i)
            {
                nationsProfile[i] = new NationProfile(
                    (Nation)nations.GetValue(i));
            }

            // Runs the unlock pass so a new profile starts with its first nation Unselected and
            // its puzzles available.
            UpdateNationStates();
        }

		/// <summary>
		/// Void construor - just for serialization, never call it.
		/// </summary>
		internal PlayerProfile()
		{
			manager = null;
			name = null;
		}

        public void UpdateFromPuzzleResults(Nation nation, string puzzleName, 
            int score, bool inStoryMode)
        {
            NationProfile profile = GetNationProfile(nation);
            // Results for UserPuzzles, for unknown nations or for unknown puzzle names are ignored
            // without error.
            if (profile == null || profile.Nation == Nation.UserPuzzles)
                return;

            PuzzleInfoProfile puzzleProfile = profile.GetPuzzleProfile(puzzleName);
            if (puzzleProfile == null)
                return;

            // BestScore starts at -1, so any first score of 0 or more is stored; afterwards only a
            // higher score replaces it. Example: best 120, new 90 leaves 120.
            if (puzzleProfile.BestScore < score)
                puzzleProfile.BestScore = score;

            // The finished flag is only ever set here, never cleared. Results outside story mode
            // update the score alone.
            if (inStoryMode)
                puzzleProfile.FinishedInStoryMode = true;

            // Finishing a puzzle can make a nation pass IsNextNationAvailable, so states are
            // recomputed at once.
            UpdateNationStates();
        }

        public NationProfile GetNationProfile(Nation nation)
        {
            foreach (NationProfile profile in nationsProfile)
            {
                if (profile.Nation == nation)
                    return profile;
            }

            return null;
        }

        public void SaveProfile()
        {
            manager.SaveToFile();
        }

        /// <summary>
        /// Repairs each nation's puzzle records against the current name lists, then recomputes
        /// states. The set of nation profiles itself is not changed.
        /// </summary>
        public void CheckAndFixProfile()
        {
            foreach (NationProfile nation in nationsProfile)
            {                
                nation.CheckAndFixNationProfile();
            }

            UpdateNationStates();
        }

        /// <summary>
        /// Checks the "IsNextNationAvailable" and updates the available 
        /// states of the nations
        /// </summary>
        private void UpdateNationStates()
        {
            // Walks the nations in array order. The first nation is always unlocked, and each
            // later one stays unlocked only while every nation before it passes
            // IsNextNationAvailable. Example: nation 0 has 2 of 5 finished, so nation 1 is
            // unlocked; nation 1 has 1 of 5 finished, so nation 2 and every later nation are
            // locked.
            bool nextNationAvailable = true;

            for (int nationIndex = 0; nationIndex < nationsProfile.Length; ++nationIndex)
            {
                if (nextNationAvailable)
                {
                    for (int puzzleInfoIndex = 0;
                        puzzleInfoIndex < nationsProfile[nationIndex].PuzzlesInfo.Length;
                        ++puzzleInfoIndex)
                    {
                        nationsProfile[nationIndex].PuzzlesInfo[puzzleInfoIndex].Available = true;
                    }

                    bool allPuzzlesFinished = true;
                    foreach (PuzzleInfoProfile info in nationsProfile[nationIndex].PuzzlesInfo)
                    {
                        // A nation with no puzzles skips this loop and keeps true, so it becomes
                        // Finished.
                        allPuzzlesFinished = info.FinishedInStoryMode;
                        if (!allPuzzlesFinished)
                            break;
                    }

                    // Overwrites whatever state the nation had, including Focused or Selected
                    // values set elsewhere.
                    if (allPuzzlesFinished)
                        nationsProfile[nationIndex].State = NationProfileState.Finished;
                    else
                        nationsProfile[nationIndex].State = NationProfileState.Unselected;


                    if(!nationsProfile[nationIndex].IsNextNationAvailable())
                    {
                        // Once false, this stays false for the rest of the walk, so every later
                        // nation is locked.
                        nextNationAvailable = false;
                    }
                }
                else
                {
                    for (int puzzleInfoIndex = 0;
                        puzzleInfoIndex < nationsProfile[nationIndex].PuzzlesInfo.Length;
                        ++puzzleInfoIndex)
                    {
                        // In a locked nation, only puzzles already finished in story mode stay
                        // available.
                        nationsProfile[nationIndex].PuzzlesInfo[puzzleInfoIndex].Available
                            = nationsProfile[nationIndex].PuzzlesInfo[puzzleInfoIndex].FinishedInStoryMode;
                    }
                    nationsProfile[nationIndex].State = NationProfileState.Inactive;
                }
            }
        }

        /// <summary>
        /// Checks all nations if they have been finished in story mode.
        /// Includes a nation only if trial is disabled or the nation is in the 
        /// first continent.
        /// </summary>
        public bool HasFinishedStoryMode()
        {
            bool isTrial = manager.IsTrialVersion;
            foreach (NationProfile nation in nationsProfile)
            {
                // UserPuzzles is always skipped. If no nation is counted, or every counted puzzle
                // is finished, the method returns true.
                if (nation.Nation != Nation.UserPuzzles &&
                    (NationContinent.GetContinentByNation(nation.Nation) == Continent.Africa ||
                     !isTrial))
                {
                    foreach (PuzzleInfoProfile puzzle in nation.PuzzlesInfo)
                    {
                        if (!puzzle.FinishedInStoryMode)
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Resets every nation and then recomputes states. This leaves the same unlock layout as a
        /// new profile while keeping the name and difficulty level.
        /// </summary>
        public void RestartStoryMode()
        {
            for (int i = 0; i < nationsProfile.Length; i++)
            {
                nationsProfile[i].ResetProgress();
            }
            UpdateNationStates();
        }		
    }
}
