/*
 * Supplies fixed family names for generic monospace and sans-serif fonts.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static class GenericFontNames
	{
		public static readonly string GenericMonospace = "Courier New";
		public static readonly string GenericSansSerif = "Microsoft Sans Serif";
	}
}
