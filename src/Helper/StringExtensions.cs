/*
 * Substring test with a chosen StringComparison; a null source yields false, since null >= 0 is
 * false.
 */
using System;

namespace RouterGuard.Helper
{
    public static class StringExtensions
    {
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source?.IndexOf(toCheck, comp) >= 0;
        }
    }
}
