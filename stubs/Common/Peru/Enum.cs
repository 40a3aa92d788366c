// Stand-in of Peru.Enum from the maker's Peru library: an enumeration of URIs, read with
// FileSystemManager.GetNextRootURI.
namespace Peru
{
    public class Enum
    {
        private readonly Uri[] m_aItems;
        private int m_nIndex;

        internal Enum(Uri[] aItems)
        {
            m_aItems = aItems;
        }

        public bool HasMore()
        {
            return m_nIndex < m_aItems.Length;
        }

        internal Uri Next()
        {
            return HasMore() ? m_aItems[m_nIndex++] : null;
        }
    }
}
