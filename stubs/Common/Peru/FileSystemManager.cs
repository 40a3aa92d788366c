// Stand-in of Peru.FileSystemManager from the maker's Peru library: the roots (the drives on Windows, "/" elsewhere),
// file objects and folder contents of the local file system.
using System;
using System.IO;
using System.Linq;

namespace Peru
{
    public static class FileSystemManager
    {
        /// <summary>A cursor over the folders and files in folder; null if it can't be read.</summary>
        public static FileObjectCursor CreateVirtualFolderContentsCursor(Uri folder)
        {
            string sPath = Pathes.UriToNativePath(folder);
            if (string.IsNullOrEmpty(sPath) || !Directory.Exists(sPath))
                return null;
            try
            {
                // the default options skip hidden and system items and those that can't be read
                DirectoryInfo dir = new DirectoryInfo(sPath);
                EnumerationOptions options = new EnumerationOptions();
                FileObject[] aItems = dir.EnumerateDirectories("*", options)
                    .Select(d => new FileObject(d.FullName, true, d.Name))
                    .Concat(dir.EnumerateFiles("*", options).Select(f => new FileObject(f.FullName, false, f.Name)))
                    .ToArray();
                return new FileObjectCursor(aItems);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>The file or folder at uri; null if there is none.</summary>
        public static FileObject GetFileObject(Uri uri)
        {
            string sPath = Pathes.UriToNativePath(uri);
            if (string.IsNullOrEmpty(sPath))
                return null;
            if (File.Exists(sPath))
                return new FileObject(sPath, false, Path.GetFileName(sPath));
            if (!Directory.Exists(sPath))
                return null;
            string sTrimmed = Path.TrimEndingDirectorySeparator(sPath);
            string sName = Path.GetFileName(sTrimmed);
            // a root is named by itself: "C:\" or "/"
            return new FileObject(sPath, true, string.IsNullOrEmpty(sName) ? sTrimmed : sName);
        }

        public static Enum GetRootURIEnum()
        {
            string[] aRoots = OperatingSystem.IsWindows() ? Directory.GetLogicalDrives() : new[] { "/" };
            return new Enum(aRoots.Select(Pathes.NativePathToUri).ToArray());
        }

        /// <summary>The next root of e; null when there is none.</summary>
        public static Uri GetNextRootURI(Enum e)
        {
            return e?.Next();
        }
    }
}
