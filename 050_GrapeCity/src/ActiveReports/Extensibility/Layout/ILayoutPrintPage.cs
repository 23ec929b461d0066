/*
 * Paper orientation, width, height and four margins as floats for a printed page; hidden from
 * editor browsing.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ILayoutPrintPage
	{
		PaperOrientation PaperOrientation { get; }

		float PaperWidth { get; }

		float PaperHeight { get; }

		float PaperLeftMargin { get; }

		float PaperTopMargin { get; }

		float PaperRightMargin { get; }

		float PaperBottomMargin { get; }
	}
}
