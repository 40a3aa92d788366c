// Stand-in of Peru.System from the maker's Peru library: file and folder tests and the well-known folders of the
// local file system.
using System;
using System.IO;

namespace Peru
{
    public static class System
    {
        public enum UserFilesFolderTypes
        {
            favorites
        }

        public static bool FileExists(Uri uri)
        {
            string sPath = Pathes.UriToNativePath(uri);
            return !string.IsNullOrEmpty(sPath) && File.Exists(sPath);
        }

        public static bool FolderExists(Uri uri)
        {
            string sPath = Pathes.UriToNativePath(uri);
            return !string.IsNullOrEmpty(sPath) && Directory.Exists(sPath);
        }

        /// <summary>The folder URI (ending in "/") of the user's folder of that type, else of the user's profile.</summary>
        public static Uri GetUserFilesFolder(UserFilesFolderTypes type)
        {
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            if (string.IsNullOrEmpty(sPath) || !Directory.Exists(sPath))
                sPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (!Path.EndsInDirectorySeparator(sPath))
                sPath += Path.DirectorySeparatorChar;
            return Pathes.NativePathToUri(sPath);
        }

        public static Uri GetMainExecutableFile()
        {
            return Pathes.NativePathToUri(Environment.ProcessPath);
        }
    }
}
