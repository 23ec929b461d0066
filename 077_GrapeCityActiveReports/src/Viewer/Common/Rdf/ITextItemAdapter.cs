using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdf
{
	/// <summary>
	/// Text item with its bounds and an optional hyperlink.
	/// </summary>
	internal interface ITextItemAdapter
	{
		bool IsHyperLink { get; }
		string Link { get; }
		Rect Bounds { get; }
		string Text { get; }
	}
}
