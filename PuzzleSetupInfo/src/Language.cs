/*
 * Chooses the game's display language from the current culture. Initialize reduces that culture to
 * its neutral name and selects Spanish only for "es", with English for anything else. The static
 * properties then expose the result.
 */
using System.Runtime.CompilerServices;
using System.Globalization;

namespace PuzzleSetupInfo
{
    public enum Language
    {
        English,
        Spanish
    }

    public class LanguageHelper
    {
        private static Language language = Language.English;
        private static string languageName = "en";

        public static Language Language
        {
            get
            {
                return LanguageHelper.language;
            }
        }

        public static string LanguageName
        {
            get
            {
                return LanguageHelper.languageName;
            }
        }

        public static void Initialize()
        {
            CultureInfo ci = CultureInfo.CurrentCulture;

            language = Language.English;

            // A neutral culture such as "es" has the invariant culture as parent and keeps its own
            // name, while a specific one such as "es-MX" is reduced to its parent "es".
            if (ci.Parent == CultureInfo.InvariantCulture)
            {
                languageName = ci.Name;
            }
            else
            {
                languageName = ci.Parent.Name;
            }

            if (languageName == "es")
            {
                language = Language.Spanish;
            }
            else
            {
                languageName = "en";
            }
        }
    }
}
