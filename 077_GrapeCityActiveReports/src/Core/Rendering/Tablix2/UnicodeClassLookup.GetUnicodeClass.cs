/*
 * Looks up a character's UnicodeClass by indexing an array with the char's UTF-16 code value.
 */
using GrapeCity.ActiveReports.Rendering.Bidi;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2;
internal static partial class UnicodeClassLookup
{
    /// <summary>
    /// Needs an entry for every char value passed in, or the lookup throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static readonly UnicodeClass[] UnicodeClasses;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static UnicodeClass GetUnicodeClass(char character) => UnicodeClasses[character];
}
