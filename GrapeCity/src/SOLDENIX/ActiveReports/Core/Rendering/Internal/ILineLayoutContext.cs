/*
 * Line layout context that also carries page break rules; it requests, resizes and commits line
 * boxes for LayoutBox2 items, registers float and positioned boxes in their own lists, and exposes
 * top-left and bottom-right offsets.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;
	using System.Drawing;
	using GrapeCity.ActiveReports.FormattedText.Layout;

	internal interface ILineLayoutContext : ILayoutBox, IPageBreakRules
	{
		void Reset();
		LineBox RequestLineBox(LayoutBox2 box);
		LineBox ResizeLineBox(LineBox line, LayoutBox2 box, SizeF size);
		/// <summary>
		/// isLast tells the context whether the committed line is the final one.
		/// </summary>
		void CommitLineBox(LineBox line, bool isLast);
		IList<LineBox> Lines { get; }
		void EstablishFloatBox(LayoutBox2 box);
		IList<LayoutBox2> Floats { get; }
		bool RequestFloatClearance(Clearance clearance);
		void EstablishPositionedBox(LayoutBox2 box);
		IList<LayoutBox2> PositionedBoxes { get; }
		SizeF TopLeftOffset { get; }
		SizeF BottomRightOffset { get; }
	}
}
