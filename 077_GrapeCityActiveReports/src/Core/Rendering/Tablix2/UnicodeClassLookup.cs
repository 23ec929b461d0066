/*
 * Keeps one static UnicodeClass array shared by this class's lookups.
 */
using GrapeCity.ActiveReports.Rendering.Bidi;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal static partial class UnicodeClassLookup
    {
        /// <summary>
        /// Readonly fixes only the array reference; its elements can still change.
        /// </summary>
        private static readonly UnicodeClass[] UnicodeClasses;
    }
}
