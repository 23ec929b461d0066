using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static partial class BidiClassTable
    {
        /// <summary>
        /// Filled elsewhere in this partial class; read before then, lookups throw
        /// NullReferenceException.
        /// </summary>
        private static readonly GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass[] UnicodeClasses;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass GetUnicodeClass(char character)
        {
            // A char indexes directly, so the table must hold 65536 entries; surrogate halves get
            // their own per-unit class.
            return UnicodeClasses[character];
        }
    }
}
