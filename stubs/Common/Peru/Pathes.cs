// Stand-in of Peru.Pathes from the maker's Peru library: converts between native paths and file URIs
// ("C:\dir\x.jpg" <-> "file:///C:/dir/x.jpg", "/home/x" <-> "file:///home/x", "\\server\share" <-> "file://server/share")
// and takes URIs apart. A folder URI ends in "/" as a folder path ends in its separator.
using System.IO;
using System.Text;

namespace Peru
{
    public static class Pathes
    {
        private const string FileScheme = "file:";

        public static Uri NativePathToUri(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string s = path.Replace(Path.DirectorySeparatorChar, '/');
            StringBuilder sb = new StringBuilder(s.Length + 8);
            foreach (char c in s)
            {
                // only what would change the meaning of the URI is escaped
                switch (c)
                {
                    case '%': sb.Append("%25"); break;
                    case '#': sb.Append("%23"); break;
                    case '?': sb.Append("%3F"); break;
                    case ' ': sb.Append("%20"); break;
                    default: sb.Append(c); break;
                }
            }
            s = sb.ToString();
            if (s.StartsWith("//"))
                return new Uri(FileScheme + s);
            if (!s.StartsWith("/"))
                s = "/" + s;
            return new Uri(FileScheme + "//" + s);
        }

        /// <summary>The native path of a file URI; a plain path is returned as it is, other schemes give null.</summary>
        public static string UriToNativePath(Uri uri)
        {
            if (uri == null)
                return null;
            string s = uri.ToString();
            if (!s.StartsWith(FileScheme, global::System.StringComparison.OrdinalIgnoreCase))
                return s.Contains("://") ? null : s;
            string sPath = s.Substring(FileScheme.Length);
            if (sPath.StartsWith("///"))
            {
                sPath = sPath.Substring(2);
                // "/C:/dir" -> "C:/dir"
                if (sPath.Length >= 3 && sPath[2] == ':' && char.IsLetter(sPath[1]))
                    sPath = sPath.Substring(1);
            }
            sPath = global::System.Uri.UnescapeDataString(sPath);
            return sPath.Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>The native path of the folder holding uri, ending in a separator; null at a root.</summary>
        public static string GetParentFolder(Uri uri)
        {
            string sPath = UriToNativePath(uri);
            if (string.IsNullOrEmpty(sPath))
                return null;
            string sParent = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(sPath));
            if (string.IsNullOrEmpty(sParent))
                return null;
            return Path.EndsInDirectorySeparator(sParent) ? sParent : sParent + Path.DirectorySeparatorChar;
        }

        public static bool HasParentFolder(Uri uri)
        {
            return GetParentFolder(uri) != null;
        }

        public static Uri GetParentFolderUri(Uri uri)
        {
            return NativePathToUri(GetParentFolder(uri));
        }

        /// <summary>The file name of uri; empty for a folder URI (ending in "/").</summary>
        public static string GetFilename(Uri uri)
        {
            return Path.GetFileName(UriToNativePath(uri)) ?? string.Empty;
        }

        public static bool HasFilename(Uri uri)
        {
            return GetFilename(uri).Length > 0;
        }

        public static string GetFileNameWithoutExtension(Uri uri)
        {
            return Path.GetFileNameWithoutExtension(GetFilename(uri));
        }

        /// <summary>The extension with its dot, e.g. ".jpg"; empty if there is none.</summary>
        public static string GetFileExtension(Uri uri)
        {
            return Path.GetExtension(GetFilename(uri));
        }

        public static bool HasFileExtension(Uri uri)
        {
            return GetFileExtension(uri).Length > 0;
        }
    }
}
