/*
 * A node in a layout tree: its parent is an ILayoutBox and its children are LayoutBox2 items, with
 * child and maximum sizes and a current offset.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;
	using System.Drawing;

	internal interface ILayoutBox
	{
		SizeF ChildSize { get; }
		SizeF MaxSize { get; }
		ILayoutBox Parent { get; }
		IList<LayoutBox2> Children { get; }
		PointF CurrentOffset { get; }
	}
}
