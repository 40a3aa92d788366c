// Stand-in of Ash_Lang2.AshLangManager from the maker's language library: the program has one language, English.
namespace Ash_Lang2
{
    public class Language
    {
        public Language(string sFullID)
        {
            FullID = sFullID;
        }

        public string FullID { get; }
    }

    public static class AshLangManager
    {
        public static Language CurrentLanguage { get; } = new Language("en");
    }
}
