// Stand-in of Ash_Lang2.AshLangManager from the maker's language library: the program has one language, English.
using System.Collections.Generic;

namespace Ash_Lang2
{
    public class Language
    {
        public Language(string sFullID, string sName)
        {
            FullID = sFullID;
            Name = sName;
        }

        public string FullID { get; }

        public string Name { get; }
    }

    public static class AshLangManager
    {
        private static readonly Language[] s_Languages = { new Language("en", "English") };

        public static Language CurrentLanguage { get; private set; } = s_Languages[0];

        public static IEnumerable<Language> GetAvailableLanguages(string sProductId)
        {
            return s_Languages;
        }

        public static void SetLanguage(string sFullID)
        {
            foreach (Language language in s_Languages)
            {
                if (language.FullID == sFullID)
                    CurrentLanguage = language;
            }
        }
    }
}
