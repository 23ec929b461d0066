/*
 * Modes for Unicode decoding conformance, with Auto as the default value 0.
 */
namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.Tools
{
	internal enum UnicodeDecodingConformance
	{
		Auto = 0,
		Strict = 1,
		Compat = 2,
		Loose = 3
	}
}
