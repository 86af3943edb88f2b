/*
 * Substring test with a selectable comparison, using ordinal comparison unless told otherwise.
 */
using System;

public static class StringExtensions
{
    public static bool Contains(this string source, string toCheck, StringComparison comp = StringComparison.Ordinal)
    {
        return source.IndexOf(toCheck, comp) >= 0;
    }
}
