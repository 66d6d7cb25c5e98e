/*
 * Compares strings for equality and for ordering, using invariant-culture, case-insensitive
 * comparison by default, with the comparison mode fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace CYLATRA.Utils
{
    /// <summary>
    /// A string comparer (case insensitive by default)
    /// </summary>
    public class StringComparer : IEqualityComparer<string>, IComparer<string>
    {
        readonly StringComparison cmp;

        public StringComparer(StringComparison cmp)
        {
            this.cmp = cmp;
        }
        public StringComparer() : this(StringComparison.InvariantCultureIgnoreCase) { }

        public bool Equals(string x, string y)
        {
            // Calls through x, so a null x throws; Compare accepts nulls instead.
            return x.Equals(y, cmp);
        }

        public int Compare(string x, string y)
        {
            return string.Compare(x, y, cmp);
        }

        public int GetHashCode(string obj)
        {
            // Hashes must agree with Equals, so each mode borrows the matching framework comparer,
            // qualified with System because StringComparer here names this class. Ordinal falls to
            // the default, the plain ordinal hash.
            switch (cmp)
            {
                case StringComparison.CurrentCulture: return System.StringComparer.CurrentCulture.GetHashCode(obj);
                case StringComparison.CurrentCultureIgnoreCase: return System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj);
                case StringComparison.InvariantCulture: return System.StringComparer.InvariantCulture.GetHashCode(obj);
                case StringComparison.InvariantCultureIgnoreCase: return System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj);
                case StringComparison.OrdinalIgnoreCase: return System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
                default: return obj.GetHashCode();
            }
        }
    }
}
