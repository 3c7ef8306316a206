/*
 * Holds the static catalogue of continents, nations and the puzzle images found for each nation.
 * Parallel arrays give each continent and nation a folder name, a display name and an enum value.
 * Three arrays indexed by enum value hold the per-continent nation lists and the per-nation puzzle
 * names and paths. GenerateLists must run after LanguageHelper.Initialize, because it picks
 * display names for the current language, fills the continent lists and then scans the content
 * folders. The lookup methods read those arrays and fail on null lists if called before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GUI2D;
using Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace PuzzleSetupInfo
{
    public class NationContinent
    {

        /// <summary>
        /// Enum names double as content folder names; GenerateLists and GetContinentByName index
        /// this array by enum value, so its order must follow the enum's numeric order.
        /// </summary>
        public static string[] ContinentNames = { Continent.Africa.ToString(), Continent.America.ToString(), Continent.Asia.ToString(), 
                            Continent.Europe.ToString(), Continent.Oceania.ToString(), Continent.UserPuzzles.ToString() };

        public static int[] ContinentValues = { (int)Continent.Africa, (int)Continent.America, (int)Continent.Asia, 
                            (int)Continent.Europe, (int)Continent.Oceania, (int)Continent.UserPuzzles };


        /// <summary>
        /// Kept in the same order as NationValues, with spelled-out forms in place of three enum
        /// names.
        /// </summary>
        public static string[] NationNamesInEnglish = 
            { Nation.Kenia.ToString(), Nation.SouthAfrica.ToString(), Nation.Egypt.ToString(), Nation.Madagascar.ToString(), Nation.Morocco.ToString(), 
              Nation.USA.ToString(), Nation.Canada.ToString(), Nation.Mexico.ToString(), Nation.Cuba.ToString(), Nation.Argentina.ToString(), Nation.Brazil.ToString(), 
              Nation.Japan.ToString(), Nation.China.ToString(), Nation.Thailand.ToString(), Nation.India.ToString(), Nation.Turkey.ToString(), Nation.Russia.ToString(),
              Nation.Spain.ToString(), Nation.France.ToString(), Nation.Italy.ToString(), "United Kingdom", Nation.Germany.ToString(), Nation.Greece.ToString(), Nation.Sweeden.ToString(), Nation.Austria.ToString(), Nation.Netherlands.ToString(), Nation.Switzerland.ToString(),
              Nation.Australia.ToString(), "New Zealand", Nation.Polynesia.ToString(), Nation.Fiji.ToString(), "Other puzzles" };

        /// <summary>
        /// This is the master list of nations. NationNames is matched to it by position and
        /// GenerateLists scans one folder per entry. A nation added to the enum therefore needs an
        /// entry here, in both NationNames tables and in a continent list; otherwise its folder is
        /// looked for under UserPuzzles.
        /// </summary>
        public static int[] NationValues = {
                (int)Nation.Kenia, (int)Nation.SouthAfrica, (int)Nation.Egypt, (int)Nation.Madagascar, (int)Nation.Morocco,
                (int)Nation.USA, (int)Nation.Canada, (int)Nation.Mexico, (int)Nation.Cuba, (int)Nation.Argentina, (int)Nation.Brazil,
                (int)Nation.Japan, (int)Nation.China, (int)Nation.Thailand, (int)Nation.India, (int)Nation.Turkey, (int)Nation.Russia,
                (int)Nation.Spain, (int)Nation.France, (int)Nation.Italy, (int)Nation.UnitedKingdom, (int)Nation.Germany, (int)Nation.Greece, (int)Nation.Sweeden, (int)Nation.Austria, (int)Nation.Netherlands, (int)Nation.Switzerland,
                (int)Nation.Australia, (int)Nation.NewZealand, (int)Nation.Polynesia, (int)Nation.Fiji, (int)Nation.UserPuzzles};

        /// <summary>
        /// Display names in the current language, filled by GenerateNames; entry i names the nation
        /// whose value is NationValues[i].
        /// </summary>
        public static string[] NationNames;

        /// <summary>
        /// Evaluated during static initialisation from the arrays declared above, giving 6
        /// continents and 32 nations.
        /// </summary>
        public static int NumContinents = ContinentNames.Length;
        public static int NumNations = NationValues.Length;

        /// <summary>
        /// Indexed by enum value, so Continent values must stay below 6 and Nation values below 81.
        /// </summary>
        private static List<Nation>[] nationsPerContinent = new List<Nation>[6];
        private static List<string>[] puzzleNamesPerNation = new List<string>[81];
        private static List<string>[] puzzlePathsPerNation = new List<string>[81];

        /// <summary>
        /// Chooses the names from LanguageHelper.Language at the time of the call: Spanish gets its
        /// own table and every other language falls back to English, both in NationValues order.
        /// </summary>
        public static void GenerateNames()
        {
            if (LanguageHelper.Language == Language.Spanish)
            {
                // Spanish:

                NationNames = new string[]{ "Kenia", "Sudafrica", "Egipto", "Madagascar", "Marruecos","EE.UU.", "Canada", "Mexico", 
                                        "Cuba", "Argentina", "Brasil", "Japon", "China", "Tailandia","India", "Turquia", "Rusia","Espana", "Francia", 
                                        "Italia", "Reino Unido", "Alemania", "Grecia", "Suecia", "Austria", "Holanda", "Suiza", "Australia", 
                                        "Nueva Zelanda", "Polinesia", "Islas Fiji", "Otros puzles" };
            }
            else
            {
                // If any other language: English

                NationNames = new string[]{ Nation.Kenia.ToString(), "South Africa", Nation.Egypt.ToString(), Nation.Madagascar.ToString(), Nation.Morocco.ToString(), 
                                        Nation.USA.ToString(), Nation.Canada.ToString(), Nation.Mexico.ToString(), Nation.Cuba.ToString(), Nation.Argentina.ToString(), 
                                        Nation.Brazil.ToString(), Nation.Japan.ToString(), Nation.China.ToString(), Nation.Thailand.ToString(), Nation.India.ToString(), 
                                        Nation.Turkey.ToString(), Nation.Russia.ToString(), Nation.Spain.ToString(), Nation.France.ToString(), Nation.Italy.ToString(),
                                        "United Kingdom", Nation.Germany.ToString(), Nation.Greece.ToString(), Nation.Sweeden.ToString(), Nation.Austria.ToString(), 
                                        Nation.Netherlands.ToString(), Nation.Switzerland.ToString(), Nation.Australia.ToString(), "New Zealand", Nation.Polynesia.ToString(), 
                                        Nation.Fiji.ToString(), "Other puzzles"};
            }
        }

        public static void GenerateLists()
        {
            GenerateNames();

            //
            // Africa
            //
            nationsPerContinent[(int) Continent.Africa] = new List<Nation>();
            // The order added here is the order GetNations and GetNationNames return, which
            // differs from NationValues (Egypt comes before SouthAfrica).
            nationsPerContinent[(int) Continent.Africa].Add(Nation.Kenia);
            nationsPerContinent[(int) Continent.Africa].Add(Nation.Egypt);
            nationsPerContinent[(int) Continent.Africa].Add(Nation.SouthAfrica);
            nationsPerContinent[(int) Continent.Africa].Add(Nation.Madagascar);
            nationsPerContinent[(int) Continent.Africa].Add(Nation.Morocco);

            //
            // America
            //
            nationsPerContinent[(int) Continent.America] = new List<Nation>();
            nationsPerContinent[(int) Continent.America].Add(Nation.USA);
            nationsPerContinent[(int) Continent.America].Add(Nation.Canada);
            nationsPerContinent[(int) Continent.America].Add(Nation.Mexico);
            nationsPerContinent[(int) Continent.America].Add(Nation.Cuba);
            nationsPerContinent[(int) Continent.America].Add(Nation.Argentina);
            nationsPerContinent[(int) Continent.America].Add(Nation.Brazil);

            //
            // Asia
            //
            nationsPerContinent[(int) Continent.Asia] = new List<Nation>();
            nationsPerContinent[(int) Continent.Asia].Add(Nation.Japan);
            nationsPerContinent[(int) Continent.Asia].Add(Nation.China);
            nationsPerContinent[(int) Continent.Asia].Add(Nation.Thailand);
            nationsPerContinent[(int) Continent.Asia].Add(Nation.India);
            nationsPerContinent[(int) Continent.Asia].Add(Nation.Turkey);
            nationsPerContinent[(int) Continent.Asia].Add(Nation.Russia);

            //
            // Europe
            //
            nationsPerContinent[(int) Continent.Europe] = new List<Nation>();
            nationsPerContinent[(int) Continent.Europe].Add(Nation.Spain);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.France);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.Italy);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.UnitedKingdom);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.Germany);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.Greece);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.Sweeden);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.Austria);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.Netherlands);
            nationsPerContinent[(int) Continent.Europe].Add(Nation.Switzerland);

            //
            // Oceania
            //
            nationsPerContinent[(int) Continent.Oceania] = new List<Nation>();
            nationsPerContinent[(int) Continent.Oceania].Add(Nation.Australia);
            nationsPerContinent[(int) Continent.Oceania].Add(Nation.NewZealand);
            nationsPerContinent[(int) Continent.Oceania].Add(Nation.Fiji);
            nationsPerContinent[(int) Continent.Oceania].Add(Nation.Polynesia);

            //
            // User Puzzles
            //
            nationsPerContinent[(int) Continent.UserPuzzles] = new List<Nation>();
            nationsPerContinent[(int) Continent.UserPuzzles].Add(Nation.UserPuzzles);

            // For each Nation, get all the puzzle names available in that folder from the XNBs
            string basefolder = "PuzzleImages/";

            // The continent lists must be complete before this loop, since GetContinentByNation
            // walks them to choose each nation's folder.
            foreach (int nationValue in NationValues)
            {
                // Both lists are created before the directory read, so a nation whose folder is
                // missing ends up with empty lists rather than null ones.
                puzzleNamesPerNation[nationValue] = new List<string>();
                puzzlePathsPerNation[nationValue] = new List<string>();

                Nation nation = (Nation)nationValue;

                Continent continent = GetContinentByNation(nation);

                string continentName = ContinentNames[(int)continent];

  
                // For example, Nation.Spain under Continent.Europe gives
                // "Content/PuzzleImages/Europe/Spain/".
                string folder = "Content/" + basefolder + continentName + "/" + nation.ToString() + "/";
                
                string[] dirFiles;
                
                try
                {

                    dirFiles = Directory.GetFiles(folder);
                }

                catch (Exception)
                {
                    // A missing or unreadable folder simply leaves that nation without puzzles.
                    continue;
                }

                foreach (string dirElement in dirFiles)
                {
                    

                    // Only compiled content files (.xnb) are puzzles. The extension is read from
                    // the (at most) three characters after the first dot.
                    int posPoint = dirElement.IndexOf('.');
                    string fileExt = dirElement.Substring(posPoint + 1, Math.Min(3, dirElement.Length - posPoint - 1));


                    // Because the folder part built above contains no dot, the first dot is the
                    // file's own. A name such as "a.b.xnb" yields "b.x" and is skipped, and a path
                    // with no dot (posPoint -1) is rejected by the first test.
                    if (posPoint >= 0 && fileExt == "xnb")
                    {
                        // The first separator ends "Content", so the asset path runs from there to
                        // the dot: "Content/PuzzleImages/Europe/Spain/Bridge.xnb" gives posSep 7
                        // and posPoint 40. That yields "PuzzleImages/Europe/Spain/Bridge", the
                        // same form as the tutorial's ImagePath.
                        int posSep = Math.Max(dirElement.IndexOf('\\'), dirElement.IndexOf('/'));
                        int stringSize = posPoint - posSep - 1;
                        string truePuzzlePath = dirElement.Substring(posSep + 1, stringSize);

                        int posSepPre = Math.Max(truePuzzlePath.LastIndexOf('\\'), truePuzzlePath.LastIndexOf('/'));

                        string puzzleName = truePuzzlePath.Substring(posSepPre + 1);

                        // Only the displayed name is cut at "_by_": "Bridge_by_author" shows as
                        // "Bridge" while its path keeps the full file name. A name starting with
                        // "_by_" (position 0) is left whole.
                        int by_pos = puzzleName.IndexOf("_by_");
                        if (by_pos > 0)
                        {
                            puzzleName = puzzleName.Substring(0, by_pos);
                        }

                        // Names and paths are appended together, so index i of both lists
                        // describes the same file.
                        puzzleNamesPerNation[nationValue].Add(puzzleName);
                        puzzlePathsPerNation[nationValue].Add(truePuzzlePath);
                        
                    }
                }
            }

        }

        /// <summary>
        /// Display names for continents in enum order; Spanish renames only Europe, and the other
        /// entries stay as the enum names.
        /// </summary>
        public static List<string> GetContinentNames()
        {
            // A copy, so the folder names in ContinentNames stay the enum names.
            string[] cNames = (string[])ContinentNames.Clone();

            if (LanguageHelper.Language == Language.Spanish)
            {
                cNames[(int)Continent.Europe] = "Europa";
                
            }

            return new List<string>(cNames);
        }

        /// <summary>
        /// A display name from GetContinentNames, else a case-insensitive match on the enum name.
        /// Any name that does not parse falls back to UserPuzzles instead of throwing.
        /// </summary>
        public static Continent GetContinentByName(string name)
        {
            int index = GetContinentNames().IndexOf(name);
            // The list follows enum order, so the index found is the enum value.
            if (index >= 0)
                return (Continent)index;

            try
            {
                return (Continent)Enum.Parse(typeof(Continent), name, true);
            }
            catch (Exception)
            {
                return Continent.UserPuzzles;
            }
        }

        /// <summary>
        /// Linear search of the continent lists filled by GenerateLists; calling it earlier throws
        /// on a null list. A nation found in no list is placed under UserPuzzles.
        /// </summary>
        public static Continent GetContinentByNation(Nation nation)
        {
            foreach (int continentValue in ContinentValues)
            {
                Continent c = (Continent) continentValue;
                foreach (Nation n1 in GetNations(c))
                {
                    if (nation == n1)
                    {
                        return c;
                    }
                }
            }
            return Continent.UserPuzzles;
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes alter the catalogue; it is null
        /// until GenerateLists has run.
        /// </summary>
        public static List<Nation> GetNations(Continent continent)
        {
            return nationsPerContinent[(int)continent];
        }

        /// <summary>
        /// Translates the continent's nations in GetNations order, using the names chosen by the
        /// last GenerateNames call.
        /// </summary>
        public static List<string> GetNationNames(Continent continent)
        {
            List<string> list = new List<string>();
            foreach (Nation n in nationsPerContinent[(int)continent])
            {
                list.Add(GetNationName(n));
            }
            return list;
        }

        /// <summary>
        /// Finds the nation's position in NationValues and returns the name at that position; a
        /// value not listed yields "Invalid Nation".
        /// </summary>
        public static string GetNationName(Nation nation)
        {
            for (int i = 0; i < NationValues.Length; i++)
            {
                if (NationValues[i] == (int) nation)
                {
                    return NationNames[i];
                }
            }

            return "Invalid Nation";
        }

        /// <summary>
        /// Exact, case-sensitive match against the current language's names, so an English name
        /// does not resolve while Spanish is active; any unmatched name maps to UserPuzzles.
        /// </summary>
        public static Nation GetNationByName(string name)
        {
            for (int i = 0; i < NationNames.Length; i++)
            {
                if (NationNames[i] == name)
                {
                    return (Nation) NationValues[i];
                }
            }

           return Nation.UserPuzzles;
        }

        /// <summary>
        /// Returns a fresh copy that callers may change freely; it pairs by index with
        /// GetPuzzlePathsInNation.
        /// </summary>
        public static List<string> GetPuzzleNamesInNation(Nation nation)
        {
            List<string> list = new List<string>();
            foreach (string name in puzzleNamesPerNation[(int)nation])
            {
                list.Add(name);
            }
            return list;
        }

        /// <summary>
        /// Asset paths without extension, in the same order as GetPuzzleNamesInNation.
        /// </summary>
        public static List<string> GetPuzzlePathsInNation(Nation nation)
        {
            List<string> list = new List<string>();
            foreach (string name in puzzlePathsPerNation[(int)nation])
            {
                list.Add(name);
            }
            return list;
        }

    }
}
