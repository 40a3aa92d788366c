// Stand-in of Peru.StringComparer from the maker's Peru library: compares strings in natural order, numbers by
// their value and text ignoring case, so "img2" comes before "img10".
using System;

namespace Peru
{
    public class StringComparer : IDisposable
    {
        public enum ComparerTypes
        {
            NumberCombined
        }

        private StringComparer()
        {
        }

        public static StringComparer CreateStringComparer(ComparerTypes type)
        {
            return new StringComparer();
        }

        public int CompareStrings(string a, string b)
        {
            if (ReferenceEquals(a, b))
                return 0;
            if (a == null)
                return -1;
            if (b == null)
                return 1;
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (IsDigit(a[i]) && IsDigit(b[j]))
                {
                    // compare the numbers by value: fewer digits (without leading zeros) is smaller
                    int nStartA = i, nStartB = j;
                    while (i < a.Length && IsDigit(a[i]))
                        i++;
                    while (j < b.Length && IsDigit(b[j]))
                        j++;
                    string sA = a.Substring(nStartA, i - nStartA).TrimStart('0');
                    string sB = b.Substring(nStartB, j - nStartB).TrimStart('0');
                    int nResult = sA.Length != sB.Length ? sA.Length - sB.Length : string.CompareOrdinal(sA, sB);
                    if (nResult != 0)
                        return Math.Sign(nResult);
                }
                else
                {
                    int nResult = char.ToUpperInvariant(a[i]).CompareTo(char.ToUpperInvariant(b[j]));
                    if (nResult != 0)
                        return Math.Sign(nResult);
                    i++;
                    j++;
                }
            }
            if (i < a.Length)
                return 1;
            if (j < b.Length)
                return -1;
            // equal in natural order ("img01" and "img1"): keep a fixed order
            return Math.Sign(string.CompareOrdinal(a, b));
        }

        private static bool IsDigit(char c)
        {
            return c >= '0' && c <= '9';
        }

        public void Dispose()
        {
        }
    }
}
