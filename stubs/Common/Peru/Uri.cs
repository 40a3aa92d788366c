// Stand-in of Peru.Uri from the maker's Peru library: a file URI (or a plain path) kept in its string form,
// compared by value.
using System;

namespace Peru
{
    public class Uri
    {
        private readonly string m_sUri;

        public Uri(string s)
        {
            m_sUri = s ?? string.Empty;
        }

        /// <summary>The last segment of the URI, unescaped: the file or folder name.</summary>
        public string Filename
        {
            get
            {
                string s = m_sUri.TrimEnd('/', '\\');
                int nPos = s.LastIndexOfAny(new[] { '/', '\\' });
                return global::System.Uri.UnescapeDataString(nPos < 0 ? s : s.Substring(nPos + 1));
            }
        }

        /// <summary>The folder that holds this file or folder, or null at a root.</summary>
        public Uri ParentFolderURI
        {
            get
            {
                string s = m_sUri.TrimEnd('/', '\\');
                int nPos = s.LastIndexOfAny(new[] { '/', '\\' });
                if (nPos < 0 || s.EndsWith(":", StringComparison.Ordinal) || s.Length <= "file:///".Length)
                    return null;
                string sParent = s.Substring(0, nPos);
                if (sParent.EndsWith(":", StringComparison.Ordinal) || sParent == "file://")
                    sParent += "/";
                return new Uri(sParent);
            }
        }

        /// <summary>True if other lies in this folder or below it (a folder URI ends in "/").</summary>
        public bool IsBaseOf(Uri other)
        {
            if (other == null)
                return false;
            return new global::System.Uri(m_sUri).IsBaseOf(new global::System.Uri(other.m_sUri));
        }

        public override string ToString()
        {
            return m_sUri;
        }

        public override bool Equals(object obj)
        {
            return obj is Uri other && string.Equals(m_sUri, other.m_sUri, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return global::System.StringComparer.OrdinalIgnoreCase.GetHashCode(m_sUri);
        }
    }
}
