/*
 * Describes a page item's text, bounds and link target, with IsHyperLink telling whether Link
 * applies.
 */
using System.ComponentModel;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IHyperlinkItem
	{
		bool IsHyperLink { get; }
		string Link { get; }
		Rect Bounds { get; }
		string Text { get; }
	}
}
