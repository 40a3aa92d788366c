// Stand-in of Common.FontUtil from the maker's Common library: the font families installed, by name.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Common
{
    public static class FontUtil
    {
        public static ICollection<FontFamily> GetAvailableFontFamilies()
        {
            return Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
        }
    }
}
