// Stand-in of Peru.FileObject from the maker's Peru library: a file or folder of the local file system.
using System.IO;

namespace Peru
{
    public class FileObject
    {
        private readonly Uri m_Uri;
        private readonly string m_sName;

        internal FileObject(string sPath, bool bFolder, string sName)
        {
            // folder URIs end in "/", as the folder tree compares them
            if (bFolder && !Path.EndsInDirectorySeparator(sPath))
                sPath += Path.DirectorySeparatorChar;
            m_Uri = Pathes.NativePathToUri(sPath);
            m_sName = sName;
            IsFolder = bFolder;
        }

        internal bool IsFolder { get; }

        public Uri GetURI()
        {
            return m_Uri;
        }

        /// <summary>The icon of a file or folder is taken from the item itself, so this is its own URI.</summary>
        public Uri GetIconURI(bool bOpen)
        {
            return m_Uri;
        }

        public string GetName()
        {
            return m_sName;
        }
    }
}
