using System;

namespace Photooptimizer.classes.utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// True when the folder path lies in parentPath or is parentPath itself.
        /// </summary>
        public static bool isChildOf(this string path, string parentPath)
        {
            string sPath = path.TrimEnd('\\', '/') + "\\";
            string sParent = parentPath.TrimEnd('\\', '/') + "\\";
            return sPath.StartsWith(sParent, StringComparison.OrdinalIgnoreCase);
        }
    }
}
