// Stand-in of Peru.FileObjectCursor from the maker's Peru library: steps through the contents of a folder,
// its folders first, then its files (hidden and system items left out).
using System;

namespace Peru
{
    public class FileObjectCursor : IDisposable
    {
        private readonly FileObject[] m_aItems;
        private int m_nIndex = -1;

        internal FileObjectCursor(FileObject[] aItems)
        {
            m_aItems = aItems;
        }

        /// <summary>Moves to the next item; false when there is none.</summary>
        public bool Next()
        {
            if (m_nIndex < m_aItems.Length)
                m_nIndex++;
            return m_nIndex < m_aItems.Length;
        }

        private FileObject Current
        {
            get { return m_nIndex >= 0 && m_nIndex < m_aItems.Length ? m_aItems[m_nIndex] : null; }
        }

        public bool IsFile()
        {
            return Current != null && !Current.IsFolder;
        }

        public bool IsFolder()
        {
            return Current != null && Current.IsFolder;
        }

        /// <summary>Every folder here is one of the file system, never a virtual one.</summary>
        public bool MightContainNonVirtualItems()
        {
            return IsFolder();
        }

        public Uri GetURI()
        {
            return Current?.GetURI();
        }

        public string GetName()
        {
            return Current?.GetName();
        }

        public Uri GetIconURI(bool bOpen)
        {
            return Current?.GetIconURI(bOpen);
        }

        public void Dispose()
        {
        }
    }
}
