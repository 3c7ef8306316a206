/*
 * Exercises the setup and profile layer in process. It covers the language picked from the
 * culture, the nation and continent catalogue built by scanning the puzzle image folders, how a
 * player profile advances, is repaired and is reset, how options and profile round-trip through
 * storage across sign-ins, and the grid, time and difficulty values derived from setup enums. The
 * tests share static state: the current culture, the working directory, LanguageHelper, the
 * NationContinent lists and Guide.SimulateTrialMode. A test that changes any of these puts it back
 * in a finally block, and CatalogueInEnglish rebuilds the English catalogue.
 * LanguageHelper.Initialize has to run before NationContinent.GenerateLists, because the lists
 * take their shown names from the language in force.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GUI2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using PuzzleSetupInfo;
using Xunit;

namespace Tests
{
    public class SetupInfoTests
    {
        /// <summary>The catalogue as the program builds it at start, from the output folder, in English.</summary>
        static void CatalogueInEnglish()
        {
            // The catalogue scan and the stray-file path below are relative
            // ("Content/PuzzleImages/..."), so the working directory must be the output folder
            // before GenerateLists runs.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            LanguageHelper.Initialize();
            // Runs after Initialize so the nation and continent names are built in English; in the
            // reverse order they would keep the previous language.
            NationContinent.GenerateLists();
        }

        [Fact]
        public void TheLanguageFollowsTheCultureAndSpanishNamesFindTheirNations()
        {
            // Saved so the finally block can restore the thread's culture; the test then leaves
            // the English catalogue in place for the other tests.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // None of these cultures is Spanish, and each one resolves to English with the
                // short name "en", so any region or a bare neutral culture falls back the same
                // way.
                foreach (string name in new[] { "fr-FR", "en-GB", "de" })
                {
                    CultureInfo.CurrentCulture = new CultureInfo(name);
                    LanguageHelper.Initialize();
                    Assert.Equal(Language.English, LanguageHelper.Language);
                    Assert.Equal("en", LanguageHelper.LanguageName);
                }

                // The working directory is set again because GenerateLists scans relative folders
                // and an earlier test may have left it elsewhere.
                Environment.CurrentDirectory = AppContext.BaseDirectory;
                CultureInfo.CurrentCulture = new CultureInfo("es-MX");
                LanguageHelper.Initialize();
                Assert.Equal(Language.Spanish, LanguageHelper.Language);
                Assert.Equal("es", LanguageHelper.LanguageName);
                // Rebuilt after the Spanish Initialize, so the lists now hold Spanish names such
                // as "Europa" and "Espana".
                NationContinent.GenerateLists();

                // The menus list the continents by their shown names and look them up again; the folders keep theirs.
                Assert.Equal("Europa", NationContinent.GetContinentNames()[(int)Continent.Europe]);
                // Looking up the shown name returns the enum value, so a menu can list translated
                // names and still map the picked one back to a continent.
                Assert.Equal(Continent.Europe, NationContinent.GetContinentByName("Europa"));
                Assert.Contains("Espana", NationContinent.GetNationNames(NationContinent.GetContinentByName("Europa")));
                Assert.Equal(Nation.Spain, NationContinent.GetNationByName("Espana"));
                // A second GenerateLists still gives Spain exactly two puzzles, so rebuilding
                // replaces the lists rather than appending to them.
                NationContinent.GenerateLists();
                Assert.Equal(2, NationContinent.GetPuzzleNamesInNation(Nation.Spain).Count);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                // Rebuilds the catalogue in English after the culture is restored, so later tests
                // do not see Spanish names.
                CatalogueInEnglish();
            }
        }

        [Fact]
        public void TheCatalogueListsThePuzzleFilesUnderContentPuzzleImages()
        {
            CatalogueInEnglish();

            // Compares the exact sequence, so both the set of African nations and their order are
            // fixed by the catalogue.
            Assert.Equal(new[] { Nation.Kenia, Nation.Egypt, Nation.SouthAfrica, Nation.Madagascar, Nation.Morocco },
                NationContinent.GetNations(Continent.Africa));
            // Sorted before comparing because only the names are checked here, not the order the
            // scan finds them in.
            Assert.Equal(new[] { "Kilimanjaro", "Savanna" }, NationContinent.GetPuzzleNamesInNation(Nation.Kenia).OrderBy(n => n));
            List<string> names = NationContinent.GetPuzzleNamesInNation(Nation.Kenia);
            List<string> paths = NationContinent.GetPuzzlePathsInNation(Nation.Kenia);
            // Names and paths are parallel lists: the path at a name's index is the content asset
            // name, with no "Content/" prefix or extension, and it keeps the file's whole stem
            // while the shown name is only its first part.
            Assert.Equal("PuzzleImages/Africa/Kenia/Kilimanjaro_by_Ben_Jones", paths[names.IndexOf("Kilimanjaro")]);
            // The user puzzles path repeats the folder name, because the UserPuzzles nation lives
            // under the UserPuzzles continent folder.
            Assert.Equal(new[] { "PuzzleImages/UserPuzzles/UserPuzzles/Flower" }, NationContinent.GetPuzzlePathsInNation(Nation.UserPuzzles));
            // A nation without a folder has no puzzles.
            Assert.Empty(NationContinent.GetPuzzleNamesInNation(Nation.USA));

            Assert.Equal(Continent.Asia, NationContinent.GetContinentByNation(Nation.Japan));
            Assert.Equal(Nation.SouthAfrica, NationContinent.GetNationByName("South Africa"));
            // The lowercase "oceania" still matches, so name lookup ignores case.
            Assert.Equal(Continent.Oceania, NationContinent.GetContinentByName("oceania"));
            // A name matching no continent falls back to UserPuzzles rather than failing.
            Assert.Equal(Continent.UserPuzzles, NationContinent.GetContinentByName("Atlantis"));

            // A file with a short extension beside the pictures is no puzzle, and the scan goes on.
            string stray = "Content/PuzzleImages/Africa/Kenia/Thumbs.db";
            // The stray file goes into the real Kenia folder, which is why the finally block
            // deletes it; otherwise every later scan would see it.
            File.WriteAllText(stray, "");
            try
            {
                NationContinent.GenerateLists();
                // Kenia keeps its two puzzles and Spain, scanned afterwards, keeps its two as
                // well, so the stray file is skipped and the scan carries on.
                Assert.Equal(2, NationContinent.GetPuzzleNamesInNation(Nation.Kenia).Count);
                Assert.Equal(2, NationContinent.GetPuzzleNamesInNation(Nation.Spain).Count);
            }
            finally
            {
                File.Delete(stray);
            }
        }

        [Fact]
        public void AProfileFollowsPuzzleResultsUnlocksNationsInTurnAndRestartsStoryMode()
        {
            CatalogueInEnglish();
            // A new profile starts with the first African nation, Kenia, open (Unselected) with
            // all its puzzles available, and the others Inactive with none available.
            PlayerProfile profile = new PlayerProfile(new XboxProfileManager(), "Player1");
            NationProfile kenia = profile.GetNationProfile(Nation.Kenia);
            NationProfile southAfrica = profile.GetNationProfile(Nation.SouthAfrica);
            Assert.Equal(NationProfileState.Unselected, kenia.State);
            Assert.True(kenia.PuzzlesInfo.All(p => p.Available));
            Assert.Equal(NationProfileState.Inactive, southAfrica.State);
            Assert.DoesNotContain(southAfrica.PuzzlesInfo, p => p.Available);

            // The best score stays; a story-mode finish is kept; unknown puzzles and user puzzles change nothing.
            profile.UpdateFromPuzzleResults(Nation.Kenia, "Savanna", 500, false);
            // A lower score of 300 leaves the best at 500, but this call's story-mode finish still
            // sets the flag.
            profile.UpdateFromPuzzleResults(Nation.Kenia, "Savanna", 300, true);
            profile.UpdateFromPuzzleResults(Nation.Kenia, "Nowhere", 900, true);
            // User puzzles are not tracked for progress: Flower keeps -1, the value for never
            // scored.
            profile.UpdateFromPuzzleResults(Nation.UserPuzzles, "Flower", 900, true);
            Assert.Equal(500, kenia.GetPuzzleProfile("Savanna").BestScore);
            Assert.True(kenia.GetPuzzleProfile("Savanna").FinishedInStoryMode);
            Assert.Equal(-1, profile.GetNationProfile(Nation.UserPuzzles).GetPuzzleProfile("Flower").BestScore);
            // One finished Kenia puzzle is not enough to open the next nation.
            Assert.Equal(NationProfileState.Inactive, southAfrica.State);

            // Two finished puzzles finish the nation and open the next one, only that one.
            profile.UpdateFromPuzzleResults(Nation.Kenia, "Kilimanjaro", 100, true);
            Assert.Equal(NationProfileState.Finished, kenia.State);
            Assert.Equal(NationProfileState.Unselected, southAfrica.State);
            Assert.True(southAfrica.PuzzlesInfo.All(p => p.Available));
            Assert.Equal(NationProfileState.Inactive, profile.GetNationProfile(Nation.Egypt).State);

            // The trial's story mode is Africa; the full game's is every continent.
            foreach (Nation nation in NationContinent.GetNations(Continent.Africa))
                foreach (string puzzle in NationContinent.GetPuzzleNamesInNation(nation))
                    profile.UpdateFromPuzzleResults(nation, puzzle, 10, true);
            // True with Guide.SimulateTrialMode on, the value every finally block restores and the
            // tests run with.
            Assert.True(profile.HasFinishedStoryMode());
            try
            {
                // In the full game Africa alone is not enough, so HasFinishedStoryMode reports
                // false.
                Guide.SimulateTrialMode = false;
                Assert.False(profile.HasFinishedStoryMode());
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }

            // The assertions read through the kenia and southAfrica objects fetched before the
            // reset, so RestartStoryMode resets the existing nation profiles in place: scores back
            // to -1, flags cleared, Kenia Unselected and South Africa Inactive.
            profile.RestartStoryMode();
            Assert.Equal(-1, kenia.GetPuzzleProfile("Savanna").BestScore);
            Assert.False(kenia.GetPuzzleProfile("Savanna").FinishedInStoryMode);
            Assert.Equal(NationProfileState.Unselected, kenia.State);
            Assert.Equal(NationProfileState.Inactive, southAfrica.State);
        }

        [Fact]
        public void ARepairedProfileKeepsTheProgressOfEachPuzzleStillInTheFiles()
        {
            CatalogueInEnglish();
            PlayerProfile profile = new PlayerProfile(new XboxProfileManager(), "Player1");
            NationProfile kenia = profile.GetNationProfile(Nation.Kenia);
            // The two file names in catalogue order; the repair below must bring the records into
            // this order.
            List<string> files = NationContinent.GetPuzzleNamesInNation(Nation.Kenia);
            PuzzleInfoProfile first = kenia.GetPuzzleProfile(files[0]);
            PuzzleInfoProfile second = kenia.GetPuzzleProfile(files[1]);
            first.BestScore = 100;
            second.BestScore = 200;
            second.FinishedInStoryMode = true;
            // A record for a puzzle that has no file in the Kenia folder.
            PuzzleInfoProfile gone = new PuzzleInfoProfile("Gone") { BestScore = 300 };

            // Saved [second, first] against the files [first, second].
            kenia.PuzzlesInfo = new[] { second, first };
            // CheckAndFixProfile matches records to files by name, not by position: the swapped
            // records come back in file order, each with its own score and flag.
            profile.CheckAndFixProfile();
            Assert.Equal(new[] { files[0], files[1] }, kenia.PuzzlesInfo.Select(p => p.PuzzleName));
            Assert.Equal(new[] { 100, 200 }, kenia.PuzzlesInfo.Select(p => p.BestScore));
            Assert.True(kenia.PuzzlesInfo[1].FinishedInStoryMode);

            // Saved [gone, second]: the missing file's record goes, the new file gets a fresh one.
            kenia.PuzzlesInfo = new[] { gone, second };
            // Gone is dropped, second keeps its 200, and the first file, which had no record, gets
            // a fresh one with -1.
            profile.CheckAndFixProfile();
            Assert.Equal(new[] { files[0], files[1] }, kenia.PuzzlesInfo.Select(p => p.PuzzleName));
            Assert.Equal(new[] { -1, 200 }, kenia.PuzzlesInfo.Select(p => p.BestScore));

            // Saved [gone, first, second], one more than the files: the last record is still found.
            kenia.PuzzlesInfo = new[] { gone, first, second };
            // With three records for two files, the match still finds second in the last slot, so
            // extra saved records do not cut off the search.
            profile.CheckAndFixProfile();
            Assert.Equal(new[] { 100, 200 }, kenia.PuzzlesInfo.Select(p => p.BestScore));
        }

        [Fact]
        public void OptionsAndProfileAreSavedToStorageAndLoadedAtTheNextSignIn()
        {
            CatalogueInEnglish();
            // A fresh storage folder, so no profile or options exist when the first session
            // starts.
            string storage = GameRun.NewStorage();
            Environment.SetEnvironmentVariable("XNA_STORAGE_DIR", storage);
            // The audio engine has to exist before sign-in so the loaded options can set the
            // category volumes checked at the end.
            PuzzleDriver.CreateAudioAsTheProgramDoes();

            // First session: no profile yet, so a new one is written; the player's progress and options are saved.
            XboxProfileManager first = SignIn();
            // The first sign-in writes a new profile file at once, before any progress is saved.
            Assert.True(File.Exists(PuzzleDriver.ProfilePath(storage)));
            first.ActiveProfile.UpdateFromPuzzleResults(Nation.Kenia, "Savanna", 700, true);
            first.ActiveProfile.DifficultyLevel = StoryModeDifficultyLevel.Hard;
            first.ActiveProfile.SaveProfile();
            PuzzleWorldOptions options = PuzzleWorldOptions.LoadFromFile(first.StorageDevice);
            options.FXVolume = 40;
            options.MusicVolume = 60;
            PuzzleWorldOptions.SaveToFile(options, first.StorageDevice);
            // Changed after saving, so the load in the next session proves the value comes from
            // the file and not from this object.
            options.FXVolume = 100;

            // Next session: the profile and the options come back, and the options reach the audio.
            XboxProfileManager second = SignIn();
            PuzzleInfoProfile savanna = second.ActiveProfile.GetNationProfile(Nation.Kenia).GetPuzzleProfile("Savanna");
            Assert.Equal(700, savanna.BestScore);
            Assert.True(savanna.FinishedInStoryMode);
            Assert.Equal(StoryModeDifficultyLevel.Hard, second.ActiveProfile.DifficultyLevel);
            PuzzleWorldOptions loaded = PuzzleWorldOptions.LoadFromFile(second.StorageDevice);
            Assert.Equal(40, loaded.FXVolume);
            Assert.Equal(60, loaded.MusicVolume);
            // The stored 0 to 100 volume reaches the audio category as a fraction, 40 becoming
            // 0.4, compared to four decimal places.
            Assert.Equal(0.4f, GUIAudioManager.Instance.AudioEngine.GetCategory("FX").Volume, 4);
        }

        /// <summary>A profile manager as the program sets it up; the gamer signs in and picks the storage device.</summary>
        static XboxProfileManager SignIn()
        {
            XboxProfileManager manager = new XboxProfileManager();
            // Initialized with a new setup info and null, before gamer services are updated.
            manager.Initialize(new PuzzleGameSetupInfo(), null);
            // One update of the gamer services component with a zero game time lets the simulated
            // gamer sign in.
            new GamerServicesComponent(new Game()).Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero));
            manager.Update();
            // The manager is updated twice before ActiveProfile is checked; the sign-in and the
            // device pick described above come as separate steps.
            manager.Update();
            Assert.NotNull(manager.ActiveProfile);
            return manager;
        }

        [Fact]
        public void TheGameSetupGivesGridAndTimeAndTheTutorialSetsItsOwn()
        {
            CatalogueInEnglish();
            PuzzleGameSetupInfo setup = new PuzzleGameSetupInfo();
            // The defaults give a 9 x 8 grid and 180 seconds.
            Assert.Equal(new[] { 9, 8, 180 }, new[] { setup.NumDivX, setup.NumDivY, setup.InitialTime });
            setup.PuzzleSize = PuzzlePiecesSize.Huge;
            setup.TimeDifficulty = PuzzleTimeDifficulty.VeryHard;
            // Grid and time follow the enums: Huge gives 15 x 12 and VeryHard gives 90 seconds.
            Assert.Equal(new[] { 15, 12, 90 }, new[] { setup.NumDivX, setup.NumDivY, setup.InitialTime });

            setup.IsWorldTourPuzzle = true;
            // The tutorial setup overrides the grid (6 x 4), time (300 s) and seed (0) and clears
            // IsWorldTourPuzzle, so a story flag left from before does not carry into the
            // tutorial.
            setup.SetTutorialSetupInfo();
            Assert.True(setup.IsTutorial);
            Assert.False(setup.IsWorldTourPuzzle);
            Assert.Equal(new[] { 6, 4, 300, 0 }, new[] { setup.NumDivX, setup.NumDivY, setup.InitialTime, setup.RandSeed });
            // The tutorial's picture is the one user puzzle the catalogue finds.
            Assert.Equal(NationContinent.GetPuzzlePathsInNation(Nation.UserPuzzles)[0], setup.ImagePath);
            Assert.False(setup.IsValid());

            // A new game clears the tutorial and its picture, and keeps the size and time.
            setup.ResetGameInfo();
            Assert.False(setup.IsTutorial);
            Assert.Null(setup.ImagePath);
            Assert.Equal(new[] { 6, 4, 300 }, new[] { setup.NumDivX, setup.NumDivY, setup.InitialTime });
        }

        [Fact]
        public void StoryModeGetsHarderByContinentAndByLevel()
        {
            CatalogueInEnglish();
            PlayerProfile profile = new PlayerProfile(new XboxProfileManager(), "Player1");
            // One nation per continent, in the order the settings are expected to get harder.
            Nation[] byContinent = { Nation.Kenia, Nation.USA, Nation.Japan, Nation.Spain, Nation.Fiji };
            PuzzlePiecesSize size;
            PuzzleTimeDifficulty time;

            // One row per difficulty level; the cast of the level to an int used as the row index
            // needs exactly three levels numbered 0 to 2.
            int[,] hardness = new int[3, byContinent.Length];
            foreach (StoryModeDifficultyLevel level in Enum.GetValues(typeof(StoryModeDifficultyLevel)))
            {
                profile.DifficultyLevel = level;
                for (int c = 0; c < byContinent.Length; c++)
                {
                    StoryModeDifficultyLevelsHelper.FillDifficultySettings(byContinent[c], profile, out size, out time);
                    // Ranks size first with time breaking ties, for example size 2 and time 3 give
                    // 23, provided the time values stay below 10.
                    hardness[(int)level, c] = (int)size * 10 + (int)time;
                    // Each continent must be strictly harder than the one before it at the same
                    // level.
                    Assert.True(c == 0 || hardness[(int)level, c] > hardness[(int)level, c - 1], level + " " + byContinent[c]);
                    // Each level must be strictly harder than the level below it for the same
                    // continent.
                    Assert.True(level == 0 || hardness[(int)level, c] > hardness[(int)level - 1, c], level + " " + byContinent[c]);
                }
            }

            profile.DifficultyLevel = StoryModeDifficultyLevel.Easy;
            StoryModeDifficultyLevelsHelper.FillDifficultySettings(Nation.Kenia, profile, out size, out time);
            // Easy in Africa is the easiest corner: Tiny pieces and VeryEasy time.
            Assert.Equal(new object[] { PuzzlePiecesSize.Tiny, PuzzleTimeDifficulty.VeryEasy }, new object[] { size, time });
            profile.DifficultyLevel = StoryModeDifficultyLevel.Hard;
            StoryModeDifficultyLevelsHelper.FillDifficultySettings(Nation.Fiji, profile, out size, out time);
            // Hard in Oceania is the hardest corner: Huge pieces and VeryHard time.
            Assert.Equal(new object[] { PuzzlePiecesSize.Huge, PuzzleTimeDifficulty.VeryHard }, new object[] { size, time });
            // Without a profile, and for user puzzles, the middle settings.
            StoryModeDifficultyLevelsHelper.FillDifficultySettings(Nation.Kenia, null, out size, out time);
            Assert.Equal(new object[] { PuzzlePiecesSize.Medium, PuzzleTimeDifficulty.Normal }, new object[] { size, time });
            StoryModeDifficultyLevelsHelper.FillDifficultySettings(Nation.UserPuzzles, profile, out size, out time);
            Assert.Equal(new object[] { PuzzlePiecesSize.Medium, PuzzleTimeDifficulty.Normal }, new object[] { size, time });
        }
    }
}
