/*
 * Declares a static read-only array of UnicodeClass values for lookup.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static partial class BidiClassTable
    {		
		private static readonly GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass[] UnicodeClasses;
	}
}
