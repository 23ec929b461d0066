/*
 * Read-only view of a text item: its text, bounds and hyperlink.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Rdf
{
	using GrapeCity.Viewer.Common;

	internal interface ITextItemAdapter
	{
		bool IsHyperLink { get; }
		string Link { get; }
		Rect Bounds { get; }
		string Text { get; }
	}
}
