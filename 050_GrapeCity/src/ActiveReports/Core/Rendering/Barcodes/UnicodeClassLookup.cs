/*
 * Looks up a character's UnicodeClass by using its UTF-16 code as an array index.
 */
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Rendering.Bidi;

namespace GrapeCity.ActiveReports.Core.Rendering.Barcodes
{
	internal static partial class UnicodeClassLookup
	{
		private static readonly UnicodeClass[] UnicodeClasses;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static UnicodeClass GetUnicodeClass(char ch)
		{
			// Indexing throws unless the array covers this character's code, 0 to 65535; 'A' reads
			// entry 65.
			return UnicodeClasses[(int)ch];
		}
	}
}
