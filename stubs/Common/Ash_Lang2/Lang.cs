// Stand-in of Ash_Lang2.Interop.Lang from the maker's language library: the program has one language, so every
// text is its default text.
namespace Ash_Lang2.Interop
{
    public static class Lang
    {
        public static string _(string id, string defaultText)
        {
            return defaultText;
        }
    }
}
