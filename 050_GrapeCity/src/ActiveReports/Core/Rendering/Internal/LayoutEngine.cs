/*
 * Lays out trees of CSS-styled boxes in four ways: inline content flowed into line boxes with
 * floats, clearance and absolute positioning; block children stacked vertically; tables sized by a
 * fixed or an automatic column-width algorithm; and laid-out content cut into vertical and
 * horizontal fragments. Inline and block layout hand boxes to an ILineLayout flow, which owns the
 * line boxes, through RequestLineBox, AddBox, ResizeLineBox and CommitLineBox. Table passes first
 * tie cells to columns and then choose column widths before FixedLayoutRow places cells. Row spans
 * are tracked in each column's SpanCount, which every row pass decrements, so rows must be walked
 * in document order and the counters reset between passes. Fragmenting walks a LayoutBox status
 * tree alongside the boxes in SplitBoxVert, and the two Continue methods turn the resulting
 * statuses into LayoutResult flags.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// The layout methods are static and keep no state of their own; they change the boxes, columns
	/// and status trees they are given.
	/// </summary>
	internal class LayoutEngine
	{
		internal bool Enabled = true;

		/// <summary>
		/// Do layout on inline children
		/// </summary>
		/// <param name="flow">Current flow box</param>
		public static void LayoutInline(ILineLayout flow)
		{
			// Start layout
			IEnumerator<LayoutBox2> children = flow.Children.GetEnumerator();
			// There is no open line at the start, so the run opens one on demand. The line that is
			// still being filled when the children run out comes back here and is committed with
			// the flag false, whereas commits in the middle of a run pass true.
			LineBox line = LayoutInlineRun(flow, null, children);

			// Commit remaining line box if needed.
			if (line != null)
			{
				flow.CommitLineBox(line, false);
			}
		}

		/// <summary>
		/// Flows a sequence of boxes into line boxes and returns the line that is still open, or
		/// null if the last step committed it. The open line is passed through recursive calls for
		/// nested inline containers, so their content continues on the same line as the siblings
		/// around them. The loop keeps one rule: box is always a box that has not been placed yet.
		/// When AddBox hands back a remainder, that remainder becomes box without advancing the
		/// enumerator, so it starts the next line.
		/// </summary>
		internal static LineBox LayoutInlineRun(ILineLayout flow, LineBox line, IEnumerator children)
		{
			// On an empty sequence the incoming line is returned unchanged, so the caller's open
			// line stays open.
			bool notAtEnd = children.MoveNext();
			if (!notAtEnd)
			{
				return line; // nothing to do
			}
			LayoutBox2 box = (LayoutBox2)children.Current;

			// Clearance is checked only for the first box of a run, and only when a line is
			// already open, because it works by ending that line.
			if (box != null && line != null)
			{
				ICssStyleDeclaration firstStyle = box.ComputedStyle();
				LayoutClearBefore(flow, box, firstStyle, ref line);
			}

			// Loop over all child boxes.
			while (notAtEnd && box != null)
			{
				// Start of our new box
				ICssStyleDeclaration style = box.ComputedStyle();

				// A block with children is either taken out of flow (float or positioned) or
				// treated as an inline container whose children join the current line through
				// recursion. A childless block falls through and is measured as a single box.
				if (box.HasChildren && box is BlockBox child)
				{
					// LayoutFloat has already measured the block and handed it to the flow, so the
					// loop moves straight to the next sibling.
					if (LayoutFloat(flow, child, style))
					{
						notAtEnd = children.MoveNext();
						box = notAtEnd ? children.Current as LayoutBox2 : null;
						continue;
					}
					else
					{
						// set not started and lay out children.
						box.PrepareToLayout();
						// The recursion takes and returns the open line. A line started before
						// this container can therefore be finished by the container's children,
						// and the last line inside the container can be finished by the siblings
						// that follow it.
						line = LayoutInlineRun(flow, line, child.Children.GetEnumerator());
						notAtEnd = children.MoveNext();
						box = notAtEnd ? children.Current as LayoutBox2 : null;
						continue;
					}
				}
				else
				{
					// Measure the box - replaced elements, empty elements
					box.Measure(flow.MaxSize);

					// box relative to the flow - handle left, right, and absolute positioning
					String val = style.GetPropertyValue("float");
					if ("left".Equals(val, StringComparison.InvariantCultureIgnoreCase))
					{
						// A left float nested inside another float is laid out as part of the line
						if (!(box.Container is LayoutBox2 container && container.FloatSide != FloatLocation.None))
						{
							// This branch handles a leaf box or a childless block floated left. A
							// floated block first lays out its own children into its own lines,
							// and then the flow places it as a float box.
							box.FloatSide = FloatLocation.Left;
							if (box is BlockBox div)
							{
								// Inline layout of the block's children happens before
								// EstablishFloatBox, so the block's content is already arranged
								// when the flow positions it.
								LayoutInline(div);
							}
							flow.EstablishFloatBox(box);
							notAtEnd = children.MoveNext();
							box = notAtEnd ? children.Current as LayoutBox2 : null;
							continue;
						}
					}
					else if ("right".Equals(val, StringComparison.InvariantCultureIgnoreCase))
					{
						// A right float nested inside another float is laid out as part of the line
						if (!(box.Container is LayoutBox2 container && container.FloatSide != FloatLocation.None))
						{
							// Mirrors the left-float branch, with the box placed on the right
							// side.
							box.FloatSide = FloatLocation.Right;
							if (box is BlockBox div)
							{
								LayoutInline(div);
							}
							flow.EstablishFloatBox(box);
							notAtEnd = children.MoveNext();
							box = notAtEnd ? children.Current as LayoutBox2 : null;
							continue;
						}
					}

					// add box to the line.
					if (line == null)
					{
						// With no open line, the flow creates one sized for this box. A line break
						// here is added to the fresh line and committed at once, so each break in
						// a row of consecutive breaks produces its own line.
						line = flow.RequestLineBox(box);
						if (box is LineBreakBox)
						{
							box = line.AddBox(box);
							flow.CommitLineBox(line, true);
							line = null;
							notAtEnd = children.MoveNext();
							box = notAtEnd ? children.Current as LayoutBox2 : null;
							continue;
						}

						// AddBox returns null when the whole box fits, or else a remainder. A
						// remainder commits the full line, and the loop repeats without advancing
						// so that the remainder opens the next line.
						box = line.AddBox(box);
						if (box != null)
						{
							flow.CommitLineBox(line, true);
							line = null;
							continue;
						}

						notAtEnd = children.MoveNext();
						box = notAtEnd ? children.Current as LayoutBox2 : null;
						continue;
					}

					// Get the line height for the current box and ensure it is
					// bigger that the line box. If not then grow.
					int lineHeight = (int)LineBox.DetermineLineHeight(style, box.Content.Element, box.PseudoState);
					if (lineHeight > line.Size.Height)
					{
						float oldHeight = line.Size.Height;
						line = flow.ResizeLineBox(line, box, new SizeF(line.Size.Width, lineHeight));
						// Unlike the empty-line case, a line break here is not added to the line;
						// the line is only grown to the break's height and committed.
						if (box is LineBreakBox)
						{
							flow.CommitLineBox(line, true);
							line = null;
							notAtEnd = children.MoveNext();
							box = notAtEnd ? children.Current as LayoutBox2 : null;
							continue;
						}

						box = line.AddBox(box);
						if (box != null)
						{
							line = flow.ResizeLineBox(line, box, new SizeF(line.Size.Width, oldHeight));
							flow.CommitLineBox(line, true);
							line = null;
							continue;
						}

						notAtEnd = children.MoveNext();
						box = notAtEnd ? children.Current as LayoutBox2 : null;
						continue;
					}

					// Add the box to the line and commit the line
					if (box is LineBreakBox)
					{
						flow.CommitLineBox(line, true);
						line = null;
						notAtEnd = children.MoveNext();
						box = notAtEnd ? children.Current as LayoutBox2 : null;
						continue;
					}
					else
					{
						// The normal case: a null result means the box fitted and the loop
						// advances. Otherwise the line is committed, and the remainder stays in
						// box for the next pass.
						box = line.AddBox(box);
						if (box == null)
						{
							notAtEnd = children.MoveNext();
							box = notAtEnd ? children.Current as LayoutBox2 : null;
							continue;
						}
						else
						{
							flow.CommitLineBox(line, true);
							line = null;
						}
					}
				}
			}

			return line;
		}

		/// <summary>
		/// Returns true when the block leaves normal flow because it is floated left or right, or
		/// positioned absolute or fixed; callers then skip it. The float check comes first, so a
		/// floated block with absolute position is handled as a float. A positioned block is
		/// measured first, so that its own Size is available for the right and bottom offsets.
		/// </summary>
		private static bool LayoutFloat(ILineLayout flow, BlockBox box, ICssStyleDeclaration style)
		{
			String val = style.GetPropertyValue("float");
			if ("left".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				box.FloatSide = FloatLocation.Left;
				box.Measure(flow.MaxSize);
				flow.EstablishFloatBox(box);
				return true;
			}
			if ("right".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				box.FloatSide = FloatLocation.Right;
				box.Measure(flow.MaxSize);
				flow.EstablishFloatBox(box);
				return true;
			}

			val = style.GetPropertyValue("position");
			if ("absolute".Equals(val, StringComparison.InvariantCultureIgnoreCase)
				|| "fixed".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				box.Measure(flow.MaxSize);

				bool hasRight = false;
				bool hasLeft = false;
				bool hasTop = false;
				bool hasBottom = false;

				float top = 0;
				float left = 0;
				float right = 0;
				float bottom = 0;

				// Percentage values for top and bottom are taken of the container's MaxSize
				// height. GetFloatValue yields the percent number, hence the division by 100. For
				// example, 25% of 1440 gives 360. Any other CssLength2 value goes through ToTwips.
				ICssValueBase value = style.GetPropertyCssValue("top");
				if (value != null && value is CssLength2)
				{
					if (((CssPrimitiveValue)value).PrimitiveType == CssPrimitiveType.Percentage)
					{
						top = (float)(box.Container.MaxSize.Height * ((CssPrimitiveValue)value).GetFloatValue(CssPrimitiveType.Percentage));
						top /= 100f;
						hasTop = true;
					}
					else
					{
						top = ((CssLength2)value).ToTwips();
						hasTop = true;
					}
				}

				value = style.GetPropertyCssValue("bottom");
				if (value != null && value is CssLength2)
				{
					if (((CssPrimitiveValue)value).PrimitiveType == CssPrimitiveType.Percentage)
					{
						bottom = (float)(box.Container.MaxSize.Height * ((CssPrimitiveValue)value).GetFloatValue(CssPrimitiveType.Percentage));
						bottom /= 100f;
						hasBottom = true;
					}
					else
					{
						bottom = ((CssLength2)value).ToTwips();
						hasBottom = true;
					}
				}

				// Left and right have no percentage branch; every CssLength2 value is converted
				// with ToTwips.
				value = style.GetPropertyCssValue("left");
				if (value != null && value is CssLength2)
				{
					left = ((CssLength2)value).ToTwips();
					hasLeft = true;
				}

				value = style.GetPropertyCssValue("right");
				if (value != null && value is CssLength2)
				{
					right = ((CssLength2)value).ToTwips();
					hasRight = true;
				}

				// Right and bottom are used only when left and top are absent and the parent has a
				// non-empty MaxSize. For example, a parent 10000 wide with right 500 and a box
				// 2000 wide gives left = 10000 - 500 - 2000 = 7500. If both left and right are
				// set, left wins. With no offsets at all, the box lands at (0, 0).
				if (box.Parent is LayoutBox2 && !box.Parent.MaxSize.IsEmpty)
				{
					if (hasRight)
					{
						if (!hasLeft)
						{
							left = box.Parent.MaxSize.Width - right - box.Size.Width;
						}
					}

					if (hasBottom)
					{
						if (!hasTop)
						{
							top = box.Parent.ChildSize.Height - bottom - box.Size.Height;
						}
					}
				}
				// The vertical fallback subtracts from the parent's ChildSize height, while the
				// horizontal one subtracts from its MaxSize width.
				box.Location = new PointF(left, top);
				flow.EstablishPositionedBox(box);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps the clear value onto ClearSide. A value other than none, left, right or both leaves
		/// ClearSide as it was but still reaches the clearance request below. Because line is
		/// passed by ref, the caller continues with the replacement line.
		/// </summary>
		private static void LayoutClearBefore(ILineLayout flow, LayoutBox2 box, ICssStyleDeclaration style, ref LineBox line)
		{
			String val = style.GetPropertyValue("clear");
			if (!"none".Equals(val, StringComparison.InvariantCultureIgnoreCase))
			{
				if ("left".Equals(val, StringComparison.InvariantCultureIgnoreCase))
				{
					box.ClearSide = Clearance.Left;
				}
				else if ("right".Equals(val, StringComparison.InvariantCultureIgnoreCase))
				{
					box.ClearSide = Clearance.Right;
				}
				else if ("both".Equals(val, StringComparison.InvariantCultureIgnoreCase))
				{
					box.ClearSide = Clearance.Both;
				}

				// When the flow grants clearance and a line is open, that line is committed and a
				// new one is requested for this box, so the box starts on a line of its own.
				if (line != null && flow.RequestFloatClearance(box.ClearSide))
				{
					flow.CommitLineBox(line, true);
					line = flow.RequestLineBox(box);
				}
			}
		}

		/// <summary>
		/// Do the layout on block children.
		/// </summary>
		/// <param name="flow">Current flow box</param>
		public static void LayoutBlock(ILineLayout flow)
		{
			// Stacks the children vertically, each on its own line box. yoff is the bottom of the
			// last committed line and becomes the top of the next child.
			LineBox line = null;
			IEnumerator children = flow.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			if (!notAtEnd)
			{
				return;
			}

			LayoutBox2 box = (LayoutBox2)children.Current;
			float yoff = 0;
			// Loop over all child boxes.
			while (notAtEnd && box != null)
			{
				// Start of our new box
				if (box is BlockBox div)
				{
					ICssStyleDeclaration style = box.ComputedStyle();
					// Clearance and the float or positioned check apply only to BlockBox children;
					// other boxes go straight into the vertical flow.
					LayoutClearBefore(flow, box, style, ref line);

					if (LayoutFloat(flow, div, style))
					{
						notAtEnd = children.MoveNext();
						box = notAtEnd ? children.Current as LayoutBox2 : null;
						continue;
					}
				}

				// The location is set before Measure, so the box is measured already sitting at
				// its vertical offset.
				box.Location = new PointF(0, yoff);

				// Measure the box - replaced elements, empty elements
				box.Measure(flow.MaxSize);

				// add box to the line.
				if (line == null)
				{
					line = flow.RequestLineBox(box);
				}

				// A box of zero height, such as an empty box or a break, is added to a line, but
				// that line is not committed and yoff does not move. line is reset to null in
				// every case, so the next child requests a fresh line at the same offset.
				bool isEmptyOrBreak = box.Size.Height == 0;

				box = line.AddBox(box);
				notAtEnd = children.MoveNext();
				box = notAtEnd ? children.Current as LayoutBox2 : null;
				if (!isEmptyOrBreak)
				{
					flow.CommitLineBox(line, false);
					// For example, a committed line at Y 200 with height 300 puts the next child
					// at 500.
					yoff = line.Location.Y + line.Size.Height;
				}
				line = null;
			}
		}

		/// <summary>
		/// Performs fixed table layout on a table box.
		/// </summary>
		/// <param name="table">Table box.</param>
		/// <returns>Computed table width.</returns>
		public static float LayoutFixedTable(TableBox table)
		{
			// A table with no children has width 0. Otherwise, widths are assigned in this order:
			// explicit column widths first, then colgroup widths, then the space that is left;
			// after that every row is placed.
			if (table.Children.Count == 0)
			{
				return 0;
			}

			// Gaps exist only with separate borders. For example, 3 columns with spacing 60 give
			// gaps of 4 × 60 = 240, so a 3000-wide table has 2760 left for its columns.
			float borderSpacing = 0;
			TableSpacing spacing = table.Spacing;
			if (spacing.SeparateBorders)
			{
				spacing = table.Spacing;
				borderSpacing = spacing.HorizontalSpacing;
			}
			float tableWidth = table.ResolvedWidth;
			float gaps = (table.Columns.Count + 1) * borderSpacing;
			float remainingWidth = tableWidth - gaps;

			// inialize column widths to the specified widths.
			int remainingCells = table.Columns.Count;
			// A column with a specified width takes it and leaves the pool. Continuing the
			// example, a 1000-wide column leaves 1760 for the 2 remaining columns.
			foreach (InlineBox c in table.Columns)
			{
				if (c.SpecifiedWidth > 0)
				{
					c.Width = c.SpecifiedWidth;
					remainingCells--;
					remainingWidth -= c.Width;
				}
			}

			spacing = table.Spacing;
			// With collapsed borders, each cell is first added to the Children list of the column
			// it starts in, and row spans are recorded before widths are chosen.
			if (!spacing.SeparateBorders)
			{
				// Assign the cells to their columns when borders collapse.
				IEnumerator children = table.Children.GetEnumerator();
				bool notAtEnd = children.MoveNext();
				LayoutBox2 box = (LayoutBox2)children.Current;

				while (notAtEnd && box != null)
				{
					if (box is FlowBox)
					{
						LayoutRowGroupBorderFixed(box as FlowBox, table);
					}
					else
					{
						LayoutRowBorderFixed(box as PageFlowBox, table);
					}

					notAtEnd = children.MoveNext();
					box = notAtEnd ? children.Current as LayoutBox2 : null;
				}
				table.AccountForRemainingRowSpannedColumns();
			}

			// Use the widths of the column group.
			int col = 0;
			// Each colgroup entry covers ColumnSpan columns. Its specified width is split evenly,
			// but only when the first column it covers still has no width. For example, an entry
			// spanning 2 columns with width 1200 gives 600 to each and removes 1200 and 2 columns
			// from the pool. In either case, col advances by the span.
			PageFlowBox columnGroup = TableBox.FindColumnGroup(table);
			if (columnGroup != null)
			{
				foreach (TableCell2 b in columnGroup.Children)
				{
					float groupWidth = b.SpecifiedWidth;
					float avgWidth = groupWidth / b.ColumnSpan;
					if (groupWidth > 0 && ((InlineBox)table.Columns[col]).Width <= 0)
					{
						for (int i = 0; i < b.ColumnSpan; i++)
						{
							((InlineBox)table.Columns[col++]).Width = avgWidth;
						}

						remainingCells -= b.ColumnSpan;
						remainingWidth -= groupWidth;
					}
					else
					{
						col += b.ColumnSpan;
					}
				}
			}

			// When unassigned columns and width both remain, the width is shared evenly. For
			// example, 1760 over 2 columns gives 880 each. The loop stops as soon as every
			// unassigned column has been counted.
			if (remainingCells > 0)
			{
				if (remainingWidth > 0)
				{
					// divide the extra width among the columns without an assigned width.
					float cellWidth = remainingWidth / remainingCells;
					foreach (InlineBox column1 in table.Columns)
					{
						if (!(column1.Width > 0))
						{
							column1.Width = cellWidth;
							remainingCells--;
							if (remainingCells == 0)
							{
								break;
							}
						}
					}
				}
				else
				{
					// Use the column width indicated in the colgroup/col elements
					foreach (InlineBox column2 in table.Columns)
					{
						// With no width left, an unassigned column takes the minimum content width
						// of the colgroup entry that covers it, found by a running total of spans.
						// With spans 2 and 1 the last indices are 1 and 2, so column 2 maps to the
						// second entry. Without a colgroup, such columns keep their non-positive
						// width.
						if (column2.Width <= 0 && columnGroup != null)
						{
							int index = table.Columns.IndexOf(column2);
							int lastIndex = -1;
							foreach (TableCell2 group in columnGroup.Children)
							{
								lastIndex += group.ColumnSpan;
								if (index <= lastIndex)
								{
									column2.Width = group.GetMinimumContentWidth();
									break;
								}
							}
						}
					}
				}
			}
			else
			{
				// Every column already has a width and space is left over, so the surplus is added
				// evenly to all of them. For example, two columns of 1000 each with 600 left end
				// at 1300 each.
				if (remainingWidth > 0)
				{
					// Distribute the remaining space among the cells.
					float cellWidth = remainingWidth / (table.Columns.Count > 0 ? table.Columns.Count : 1);
					foreach (LayoutBox2 column3 in table.Columns)
					{
						((InlineBox)column3).Width += cellWidth;
					}
				}
			}

			{
				// A second pass over the rows places the cells using the final column widths.
				IEnumerator children = table.Children.GetEnumerator();
				bool notAtEnd = children.MoveNext();
				LayoutBox2 box = (LayoutBox2)children.Current;

				while (notAtEnd && box != null)
				{
					if (box is FlowBox)
					{
						FixedLayoutRowGroup(box as FlowBox, table);
					}
					else
					{
						FixedLayoutRow(box as PageFlowBox, table);
					}

					notAtEnd = children.MoveNext();
					box = notAtEnd ? children.Current as LayoutBox2 : null;
				}
			}

			// The table is as wide as its resolved width, or wider when the columns plus gaps need
			// more room.
			return Math.Max(tableWidth, table.Columns.Sum(ci => ((InlineBox)ci).Width) + gaps);
		}

		/// <summary>
		/// Walks nested row groups and rows in document order, which FixedLayoutRow needs because
		/// SpanCount carries over from one row to the next.
		/// </summary>
		private static void FixedLayoutRowGroup(FlowBox parent, TableBox table)
		{
			IEnumerator children = parent.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();

			if (!notAtEnd)
			{
				return;
			}
			LayoutBox2 box = (LayoutBox2)children.Current;

			while (notAtEnd && box != null)
			{
				if (box is FlowBox)
				{
					FixedLayoutRowGroup(box as FlowBox, table);
				}
				else
				{
					FixedLayoutRow(box as PageFlowBox, table);
				}

				notAtEnd = children.MoveNext();
				box = notAtEnd ? children.Current as LayoutBox2 : null;
			}
		}

		/// <summary>
		/// Places the cells of one row using the column widths and raises the row's
		/// ChildHeightLimit to the largest per-row height share. Columns covered by row-spanning
		/// cells from earlier rows are skipped through SpanCount, which this pass decrements. A
		/// row-spanning cell sets SpanCount and LeftOffset, its height share per row, on its
		/// columns for the rows below.
		/// </summary>
		private static void FixedLayoutRow(PageFlowBox parent, TableBox table)
		{
			IEnumerator children = parent.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			if (!notAtEnd)
			{
				return;
			}

			LayoutBox2 box = (LayoutBox2)children.Current;

			int column = 0;
			float borderSpacingWidth = 0;
			TableSpacing spacing = table.Spacing;
			bool separate = spacing.SeparateBorders;
			if (separate)
			{
				spacing = table.Spacing;
				borderSpacingWidth = spacing.HorizontalSpacing;
			}
			string propertyValue = table.ComputedStyle().GetPropertyValue("direction");
			bool ltr = !"rtl".Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase);
			// In right-to-left tables, colX starts at the table's right edge and moves left.
			float colX = ltr ? borderSpacingWidth : table.ResolvedWidth;
			while (notAtEnd && box != null && column < table.Columns.Count)
			{
				TableCell2 cell = box as TableCell2;
				InlineBox ci;
				// The skip loop stops at the last column even when that column is covered. Each
				// skipped column moves colX by its width plus spacing, and its LeftOffset raises
				// this row's height limit. A row partly covered by a tall spanning cell therefore
				// gets at least that cell's per-row share.
				for (ci = table.Columns[column] as InlineBox; ci.SpanCount > 0 && table.Columns.Count > (column + 1); ci = table.Columns[column] as InlineBox)
				{
					// Skip the columns covered by row spanning cells.
					ci.SpanCount--;
					column++;
					if (ltr)
					{
						colX += ci.Width + borderSpacingWidth;
					}
					else
					{
						colX -= ci.Width + borderSpacingWidth;
					}

					if (ci.LeftOffset > parent.ChildHeightLimit)
					{
						parent.ChildHeightLimit = ci.LeftOffset;
					}
				}

				float cellWidth = ci.Width;
				SizeF avail = new SizeF(cellWidth, table.MaxSize.Height);
				// With collapsed borders, the column's RightOffset is taken out of the cell width,
				// and colX moves past it.
				if (!separate)
				{
					avail.Width -= ci.RightOffset;
					colX += ci.RightOffset;
				}
				// A column-spanning cell widens across the following columns, and each added
				// column brings one spacing. For example, with spacing 60 and columns 800, 900 and
				// 1000, the width is 800 + 960 + 1060 = 2820.
				int spanWidth = cell.ColumnSpan;
				cell.ColumnIndex = column;
				cell.RowIndex = TableBox.GetRowIndex(table, parent);
				for (; spanWidth > 1 && column < table.Columns.Count; spanWidth--)
				{
					column++;
					ci = table.Columns[column] as InlineBox;
					avail.Width += ci.Width + borderSpacingWidth;
				}
				// With collapsed borders, the last spanned column's GapAfter is removed from the
				// width but kept in borderRightSize, so colX still steps past it.
				float borderRightSize = 0;
				if (!separate)
				{
					avail.Width -= ci.GapAfter;
					borderRightSize = ci.GapAfter;
				}

				SizeF measureSize = box.Measure(avail);
				// A row-spanning cell counts only its share per row. For example, a cell of height
				// 1000 spanning 2 rows lifts this row to 500, and it stores 500 as LeftOffset for
				// the next row.
				if (measureSize.Height / cell.RowSpan > parent.ChildHeightLimit)
				{
					parent.ChildHeightLimit = measureSize.Height / cell.RowSpan;
				}

				// Location is the cell's left edge, so in right-to-left order colX moves left
				// before the cell is placed; in left-to-right order it moves right afterwards.
				if (!ltr)
				{
					colX -= avail.Width + borderSpacingWidth + borderRightSize;
				}
				box.Location = new PointF(colX, 0);
				if (ltr)
				{
					colX += avail.Width + borderSpacingWidth + borderRightSize;
				}

				// column now points at the last column the cell covers, so the loop walks back
				// ColumnSpan columns to mark each one.
				if (cell.RowSpan > 1)
				{
					for (int i = column; i > column - cell.ColumnSpan; i--)
					{
						ci = table.Columns[i] as InlineBox;
						ci.SpanCount = cell.RowSpan - 1;
						ci.LeftOffset = measureSize.Height / cell.RowSpan;
					}
				}
				column++;

				notAtEnd = children.MoveNext();
				box = notAtEnd ? children.Current as LayoutBox2 : null;
			}

			// Columns after the last cell in this row still count down their pending spans,
			// keeping SpanCount in step with the number of rows.
			for (; column < table.Columns.Count; column++)
			{
				InlineBox ci = table.Columns[column] as InlineBox;
				if (ci.SpanCount > 0)
				{
					ci.SpanCount--;
				}
			}
		}

		/// <summary>
		/// Shrinks one per-column width measure in proportion when the first style width found,
		/// searching from the table out through its containers, is smaller than the columns' total.
		/// It returns without change when no style width is found, when the columns already fit, or
		/// when the total is 0. The get and set delegates let the same code scale PaddingWidth,
		/// MaxWidthValue and TextIndent.
		/// </summary>
		private static void ScaleColumnWidths(TableBox table, Func<InlineBox, float> get, Action<InlineBox, float> set)
		{
			float? styleWidth = null;
			for (LayoutBox2 box = table; box != null; box = box.Container as LayoutBox2)
			{
				styleWidth = box.GetStyleWidthInTwips();
				if (styleWidth.HasValue)
				{
					break;
				}
			}
			if (!styleWidth.HasValue)
			{
				return;
			}

			float total = 0;
			foreach (InlineBox column in table.Columns)
			{
				total += get(column);
			}
			// Columns are only ever scaled down here, never widened.
			if (styleWidth.Value >= total || total == 0)
			{
				return;
			}

			float borderSpacing = 0;
			if (table.Spacing.SeparateBorders && table.ResolvedWidth > 0)
			{
				borderSpacing = table.Spacing.HorizontalSpacing;
			}
			// For example, a style width of 6000 with no gaps and columns of 4000 and 4000 gives a
			// factor of 0.75, so each becomes 3000. Each column after the first keeps at least one
			// spacing, and every column is raised back to its MinimumContentWidth, so the final
			// sum can still exceed the style width.
			bool isFirst = true;
			float gaps = (table.Columns.Count + 1) * borderSpacing;
			foreach (InlineBox column in table.Columns)
			{
				float width = get(column);
				width *= (styleWidth.Value - gaps) / total;
				if (!isFirst)
				{
					width = Math.Max(width, borderSpacing);
				}
				if (width < column.MinimumContentWidth)
				{
					width = column.MinimumContentWidth;
				}
				set(column, width);
				isFirst = false;
			}
		}

		/// <summary>
		/// Automatic table layout works in stages. Each column gets a minimum (PaddingWidth) and a
		/// maximum (MaxWidthValue) from its cells. These are scaled to the style width, and the
		/// table's lower and upper bounds are summed from them. Column widths are then picked:
		/// SuggestedTableWidth handles a non-negative ResolvedWidth, and AutomaticColumnWidth
		/// handles the rest. SpanCount is reset once more before FinalizeTable places the cells,
		/// because FixedLayoutRow reads it to skip columns. The chosen table width is returned.
		/// </summary>
		public static float LayoutAutomaticTable(TableBox table)
		{
			if (table.Children.Count == 0) { return 0; }

			// Reset the row spans and apply the specified widths.
			foreach (InlineBox column in table.Columns)
			{
				// Span counters left by an earlier pass are cleared. A specified width acts as a
				// floor for both the minimum and the maximum.
				column.SpanCount = 0;
				column.MaxWidthValue = Math.Max(column.SpecifiedWidth, column.MaxWidthValue);
				column.PaddingWidth = Math.Max(column.SpecifiedWidth, column.PaddingWidth);
			}

			// Compute minimum and maximum cell widths.
			bool haveBorders = !table.Spacing.SeparateBorders;

			if (haveBorders)
			{
				// Only with collapsed borders are the cells first tied to their columns.
				LayoutRows(table);
			}

			LayoutRowBorders(table);

			// Fit the column widths to the width set in the style.
			ScaleColumnWidths(table, p => p.PaddingWidth, (p, v) => p.PaddingWidth = v);
			ScaleColumnWidths(table, p => p.MaxWidthValue, (p, v) => p.MaxWidthValue = v);
			ScaleColumnWidths(table, p => p.TextIndent, (p, v) => p.TextIndent = v);

			// Determine lower/upper bound for the table's width.
			float borderSpacingWidth = 0;
			if (!haveBorders)
			{
				borderSpacingWidth = table.Spacing.HorizontalSpacing;
			}
			// This value is the total horizontal gap, (columns + 1) × spacing, and it is 0 with
			// collapsed borders. For example, 4 columns with spacing 30 give 150.
			float borderSpacingHeight = (table.Columns.Count + 1) * borderSpacingWidth;

			float lower = borderSpacingHeight; // minimum column width (sum of all columns) + gaps
			float upper = lower; // maximum column width (sum of all columns) + gaps

			bool isFirst = true;
			InlineBox last = null;
			foreach (InlineBox column in table.Columns)
			{
				last = column;
				lower += column.PaddingWidth;
				upper += column.MaxWidthValue;
				// With collapsed borders, the first column's RightOffset and the last column's
				// GapAfter are taken off both bounds.
				if (haveBorders && isFirst)
				{
					lower -= column.RightOffset;
					upper -= column.RightOffset;
				}
				isFirst = false;
			}

			if (haveBorders && last != null)
			{
				lower -= last.GapAfter;
				upper -= last.GapAfter;
			}

			// A non-negative ResolvedWidth is fitted between the bounds; otherwise the width is
			// chosen from the table's InnerWidth.
			float max = table.ResolvedWidth;
			if (max >= 0)
			{
				// Compute the suggested table width.
				max = SuggestedTableWidth(table, borderSpacingHeight, lower, upper, max);
			}
			else
			{
				// Selects column width using the widths computed during min/max layout
				max = AutomaticColumnWidth(table, lower, upper);
			}

			// Reset the row spans.
			foreach (LayoutBox2 column in table.Columns)
			{
				((InlineBox)column).SpanCount = 0;
			}

			// Now select actual widths in cells and so on.
			FinalizeTable(table);
			return max;
		}

		/// <summary>
		/// Ties the cells to their columns for the collapsed-border case, using the same walk as
		/// the fixed algorithm.
		/// </summary>
		private static void LayoutRows(TableBox table)
		{
			// Assign the cells to their columns
			IEnumerator children = table.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			{
				LayoutBox2 box = (LayoutBox2)children.Current;
				while (notAtEnd && box != null)
				{
					if (box is FlowBox)
					{
						LayoutRowGroupBorderFixed(box as FlowBox, table);
					}
					else
					{
						LayoutRowBorderFixed(box as PageFlowBox, table);
					}

					notAtEnd = children.MoveNext();
					box = notAtEnd ? children.Current as LayoutBox2 : null;
				}
			}

			// Eliminate any remaining row spanning cell columns that had not been removed
			table.AccountForRemainingRowSpannedColumns();
		}

		/// <summary>
		/// Fills in each column's minimum and maximum in two passes. The first pass lets cells that
		/// span one column set their column's values directly and records every cell's ColumnIndex.
		/// The second pass uses those indexes to add what column-spanning cells still need beyond
		/// the columns they cover.
		/// </summary>
		private static void LayoutRowBorders(TableBox table)
		{
			// Compute column widths using cell widths
			IEnumerator children = table.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			LayoutBox2 box;
			{
				box = (LayoutBox2)children.Current;
				while (notAtEnd && box != null)
				{
					if (box is FlowBox)
					{
						LayoutRowGroupBorder(box as FlowBox, table);
					}
					else
					{
						LayoutRowBorder(box as PageFlowBox, table);
					}
					notAtEnd = children.MoveNext();
					box = notAtEnd ? children.Current as LayoutBox2 : null;
				}
			}

			// Add the width contributions of cells that span multiple columns
			IList<LayoutBox2> boxes = table.Children;
			IList<LayoutBox2> columns = table.Columns;
			TableSpacing tableSpacing = table.Spacing;
			// Each entry holds, for one column index, the largest extra (minimum, maximum) share
			// any spanning cell asked for. The share is added to the column's values rather than
			// compared with them. For example, a minimum of 400 plus a share of 150 becomes 550.
			// Columns marked IsCollapsed are left alone.
			foreach (KeyValuePair<int, ValueTuple<float, float>> kvp in GetMaxSpanCellWidths(boxes, columns, tableSpacing.HorizontalSpacing, null))
			{
				InlineBox column = table.Columns[kvp.Key] as InlineBox;
				if (!column.IsCollapsed)
				{
					column.PaddingWidth += kvp.Value.Item1;
					column.MaxWidthValue += kvp.Value.Item2;
				}
			}
		}

		/// <summary>
		/// Positions the cells of the table using the selected column widths
		/// </summary>
		/// <param name="table">Table box</param>
		public static void FinalizeTable(TableBox table)
		{
			// Positions every row's cells with the chosen widths. Callers reset SpanCount first,
			// as LayoutAutomaticTable does, because the row pass reads it to skip covered columns.
			IEnumerator children = table.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			{
				LayoutBox2 box = (LayoutBox2)children.Current;
				while (notAtEnd && box != null)
				{
					if (box is FlowBox)
					{
						FixedLayoutRowGroup(box as FlowBox, table);
					}
					else
					{
						FixedLayoutRow(box as PageFlowBox, table);
					}

					notAtEnd = children.MoveNext();
					box = notAtEnd ? children.Current as LayoutBox2 : null;
				}
			}
		}

		/// <summary>
		/// Places the target width in one of three zones. At or below lower, every column takes its
		/// minimum and the table takes lower. At or above upper, the columns take their maximum and
		/// may be stretched. In between, the columns grow from their minimum. For example, with
		/// lower 3000, upper 8000 and target 5000, the extra 2000 is spread from the minimums.
		/// </summary>
		private static float SuggestedTableWidth(TableBox table, float gaps, float lower, float upper, float max)
		{
			// Select a table width somewhere between the minimum and maximum.
			if (max <= lower)
			{
				max = lower;
				foreach (InlineBox column1 in table.Columns)
				{
					column1.Width = column1.PaddingWidth;
					if (!table.Spacing.SeparateBorders)
					{
						column1.Width -= column1.RightOffset + column1.GapAfter;
					}
				}
			}
			else if (max >= upper)
			{
				max = ExpandTableColumnsToUpper(table, gaps, upper, max);
			}
			else
			{
				ExpandTableColumnsFromLower(table, lower, max);
			}

			return max;
		}

		/// <summary>
		/// Sets every column to its maximum, and stretches the columns only for a table with an
		/// explicit width wider than its content. The factor is (max - gaps) / (upper - gaps). For
		/// example, with gaps 100, upper 4100 and max 6100, the factor is 6000 / 4000 = 1.5, so
		/// columns of 1000 and 3000 become 1500 and 4500.
		/// </summary>
		private static float ExpandTableColumnsToUpper(TableBox table, float gaps, float upper, float max)
		{
			foreach (InlineBox column1 in table.Columns)
			{
				column1.Width = column1.MaxWidthValue;
				if (!table.Spacing.SeparateBorders)
				{
					column1.Width -= column1.RightOffset + column1.GapAfter;
				}
			}
			// When the table is not stretched, its width is upper, not the requested max.
			if (!table.HasExplicitWidth || upper <= gaps || max <= gaps)
			{
				return upper;
			}
			float extra = max - gaps;
			// A factor of 1 or less means the content already fills the target.
			float factor = extra / (upper - gaps);
			if (factor <= 1f)
			{
				return upper;
			}

			foreach (InlineBox column in table.Columns)
			{
				column.Width *= factor;
				extra -= column.Width;
			}

			DistributeExtraSpace(table, extra);
			return max;
		}

		/// <summary>
		/// Shares the leftover width equally among the columns not marked IsCollapsed. For example,
		/// 300 over three columns with one collapsed gives 150 to each of the other two.
		/// </summary>
		private static void DistributeExtraSpace(TableBox table, float extra)
		{
			if (table.Columns.Count <= 0 || extra <= 0f)
			{
				return;
			}

			// If every column is collapsed, the float division yields infinity without an
			// exception, and no column receives any of it.
			float spacing = extra / Enumerable.Count(table.Columns, x => !((InlineBox)x).IsCollapsed);
			foreach (InlineBox column in table.Columns)
			{
				if (!column.IsCollapsed)
				{
					column.Width += spacing;
				}
			}
		}

		/// <summary>
		/// Grows the columns from their minimums until they fill the width. The first pass offers
		/// each column an equal share of the extra. A column whose headroom (max minus min) fits
		/// within the share goes to its max; any other column takes min plus the share. A second
		/// pass hands the remaining extra out in column order. With collapsed borders, RightOffset
		/// plus GapAfter is added to each width but not taken from the extra.
		/// </summary>
		private static void ExpandTableColumnsFromLower(TableBox table, float lower, float width)
		{
			float extra = width - lower;
			if (table.Columns.Count > 0)
			{
				// The share counts every column, collapsed ones included. A collapsed column takes
				// its TextIndent instead, and the difference from its minimum is charged to the
				// extra.
				float spacing = extra / table.Columns.Count;
				foreach (InlineBox column in table.Columns)
				{
					if (column.IsCollapsed)
					{
						column.Width = column.TextIndent;
						extra -= column.TextIndent - column.PaddingWidth;
					}
					else
					{
						float borderSpacing = 0f;
						if (!table.Spacing.SeparateBorders)
						{
							borderSpacing = column.RightOffset + column.GapAfter;
						}

						if (column.MaxWidthValue - column.PaddingWidth <= spacing)
						{
							column.Width = column.MaxWidthValue + borderSpacing;
							extra -= column.MaxWidthValue - column.PaddingWidth;
						}
						else
						{
							column.Width = column.PaddingWidth + spacing + borderSpacing;
							extra -= spacing;
						}
					}
				}
			}

			// For example, with extra 1000 and columns of min/max 1000/1200 and 2000/5000, the
			// share is 500. The first pass gives 1200 and 2500 and leaves 300; this pass leaves
			// column one at 1200 and raises column two to 2800.
			if (extra > 0f)
			{
				foreach (InlineBox column in table.Columns)
				{
					if (!column.IsCollapsed)
					{
						float borderSpacing = 0f;
						if (!table.Spacing.SeparateBorders)
						{
							borderSpacing = column.RightOffset + column.GapAfter;
						}

						// The amount taken off here is measured against the width before it is
						// raised to the maximum.
						if (column.MaxWidthValue - column.Width <= extra)
						{
							extra -= column.MaxWidthValue - column.Width;
							column.Width = column.MaxWidthValue + borderSpacing;
						}
						else
						{
							column.Width = column.Width + extra + borderSpacing;
							extra = 0f;
						}
					}
				}
			}
		}

		/// <summary>
		/// Used when the table has no resolved width. InnerWidth is clamped between lower and
		/// upper. At either bound, every column takes its minimum or maximum, plus its border
		/// offsets when borders collapse. In between, the columns are grown from their minimums,
		/// and the clamped width is returned.
		/// </summary>
		private static float AutomaticColumnWidth(TableBox table, float lower, float upper)
		{
			float preferred = table.InnerWidth;
			if (preferred <= lower)
			{
				preferred = lower;
				foreach (InlineBox column in table.Columns)
				{
					column.Width = column.PaddingWidth;
					if (!table.Spacing.SeparateBorders)
					{
						column.Width += column.RightOffset + column.GapAfter;
					}
				}
			}
			else if (preferred >= upper)
			{
				preferred = upper;
				foreach (InlineBox column in table.Columns)
				{
					column.Width = column.MaxWidthValue;
					if (!table.Spacing.SeparateBorders)
					{
						column.Width += column.RightOffset + column.GapAfter;
					}
				}
			}
			else
			{
				ExpandTableColumnsFromLower(table, lower, preferred);
			}

			return preferred;
		}

		/// <summary>
		/// Recurses through nested row groups so that LayoutRowBorder sees every row in document
		/// order.
		/// </summary>
		private static void LayoutRowGroupBorder(FlowBox parent, TableBox table)
		{
			if (parent.Children.Count == 0)
			{
				return;
			}

			IEnumerator children = parent.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			LayoutBox2 box = (LayoutBox2)children.Current;

			while (notAtEnd && box != null)
			{
				if (box is FlowBox)
				{
					LayoutRowGroupBorder(box as FlowBox, table);
				}
				else
				{
					LayoutRowBorder(box as PageFlowBox, table);
				}

				notAtEnd = children.MoveNext();
				box = notAtEnd ? children.Current as LayoutBox2 : null;
			}
		}

		/// <summary>
		/// Processes one row for the automatic algorithm. A cell spanning one column raises that
		/// column's minimum, maximum and minimum content width, while a column-spanning cell only
		/// records its position and spans, leaving its widths to GetMaxSpanCellWidths. As in the
		/// fixed pass, covered columns are skipped, but the skip never passes the last column.
		/// </summary>
		private static void LayoutRowBorder(PageFlowBox parent, TableBox table)
		{
			if (parent.Children.Count == 0)
			{
				return;
			}

			IEnumerator children = parent.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			LayoutBox2 box = (LayoutBox2)children.Current;

			int column = 0;
			while (notAtEnd && box != null && column < table.Columns.Count)
			{
				TableCell2 cell = (TableCell2)box;
				InlineBox ci;
				// Skip the columns covered by row spanning cells.
				for (ci = table.Columns[column] as InlineBox; ci.SpanCount > 0 && table.Columns.Count > (column + 1); column++, ci = table.Columns[column] as InlineBox)
				{
					// Each skipped column uses up one row of its pending span.
					ci.SpanCount--;
				}
				cell.ColumnIndex = column; // record the index of the current column

				// Need to compute the width that the cell spans over.
				int spanWidth = cell.ColumnSpan;
				// A column-spanning cell that also spans rows marks every column it covers, so
				// that later rows skip them.
				if (spanWidth > 1)
				{
					if (cell.RowSpan > 1)
					{
						for (int i = column; i < column + spanWidth; i++)
						{
							ci = table.Columns[i] as InlineBox;
							ci.SpanCount = cell.RowSpan - 1;
						}
					}
					// Skip to the next cell
					column += spanWidth;
				}
				else
				{
					float cellWidthMin = cell.GetMinimumContentWidth(); // minimum content width for the cell
					float minWidth = cell.GetMinimumWidth();
					float maxWidth = cell.GetMaximumContentWidth();
					ci.PaddingWidth = Math.Max(minWidth, ci.PaddingWidth);
					ci.MaxWidthValue = Math.Max(maxWidth, ci.MaxWidthValue);
					ci.SetMinimumWidth(Math.Max(cellWidthMin, ci.MinimumContentWidth));

					if (cell.RowSpan > 1)
					{
						ci.SpanCount = cell.RowSpan - 1;
					}
					// The first cell with a specified width marks its column and stores its
					// minimum in TextIndent. Later cells in the same column do not overwrite it.
					if (!ci.IsCollapsed && cell.SpecifiedWidth > 0)
					{
						ci.IsCollapsed = true; // Sets if the cell width is set to a fixed value 'px','mm', etc.
						ci.TextIndent = minWidth;
					}
					column++;
				}

				notAtEnd = children.MoveNext();
				box = notAtEnd ? children.Current as LayoutBox2 : null;
			}

			// Reset the row spanning column information
			for (; column < table.Columns.Count; column++)
			{
				// Columns after the last cell count down their pending spans, as in the fixed row
				// pass.
				InlineBox ci = table.Columns[column] as InlineBox;
				if (ci.SpanCount > 0)
				{
					ci.SpanCount--;
				}
			}
		}

		/// <summary>
		/// Determines the widths of cells that have greater than a single width
		/// </summary>
		/// <param name="boxes">Boxes to search</param>
		/// <param name="columns">Columns in table</param>
		/// <param name="borderSpacingWidth">Border spacing</param>
		/// <param name="maximumWidths">Dictionary with the accumulated maximum widths.</param>
		/// <returns>Updated dictionary with the maximum widths accumulated</returns>
		private static Dictionary<int, ValueTuple<float, float>> GetMaxSpanCellWidths(IList<LayoutBox2> boxes, IList<LayoutBox2> columns, float borderSpacingWidth, Dictionary<int, ValueTuple<float, float>> maximumWidths = null)
		{
			// A single dictionary is shared across the recursion into groups and rows, so spanning
			// cells from every row meet in it. Anything that is not a cell, and any cell spanning
			// one column, is skipped.
			if (maximumWidths == null)
			{
				maximumWidths = new Dictionary<int, ValueTuple<float, float>>();
			}

			foreach (LayoutBox2 b in boxes)
			{
				if (b is FlowBox || b is PageFlowBox)
				{
					// Recurse into the row using the curent set of maximum widths
					maximumWidths = GetMaxSpanCellWidths(b.Children, columns, borderSpacingWidth, maximumWidths);
				}
				else
				{
					// A cell whose spanned columns already provide enough in both measures adds
					// nothing.
					if (!(b is TableCell2 cell) || cell.ColumnSpan == 1)
					{
						continue;
					}

					// calculate the width that the cell needs.
					var (wx, wy) = CalculateCellWidth(cell, columns, borderSpacingWidth);

					// If it does not have a width then don't both with it.
					if (wx <= 0 && wy <= 0)
					{
						continue;
					}

					// Update the width needed for each column
					for (var column = cell.ColumnIndex; column < cell.ColumnIndex + cell.ColumnSpan; column++)
					{
						// Each column keeps the largest share any spanning cell asked for, not
						// their sum. For example, two cells over the same two columns needing 200
						// and 300 leave 300 on both. Only positive parts are recorded, so a cell
						// whose minimum is already met can still add to the maximum.
						if (!maximumWidths.TryGetValue(column, out var widths))
						{
							widths = (0, 0);
						}

						// The remaining width to be divided over the columns.
						if (wx > 0)
						{
							widths.Item1 = Math.Max(wx, widths.Item1);
						}

						if (wy > 0)
						{
							widths.Item2 = Math.Max(wy, widths.Item2);
						}

						if (wx > 0 || wy > 0)
						{
							maximumWidths[column] = widths;
						}
					}
				}
			}

			return maximumWidths;
		}

		/// <summary>
		/// Determines the width that a cell needs to take up.
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="columns">columns in table (or row group)</param>
		/// <param name="borderSpacingWidth">cell spcaing</param>
		/// <returns>Minimum cell width and maximum cell width, respectively</returns>
		private static ValueTuple<float, float> CalculateCellWidth(TableCell2 cell, IList<LayoutBox2> columns, float borderSpacingWidth)
		{
			// Determine if the borders are drawn by the table or by
			// the cells.
			bool haveBorders = !cell.Table.Spacing.SeparateBorders;

			// A specified width sets a floor for the minimum and replaces the maximum. The loop
			// then subtracts what the spanned columns already give, together with the spacing or
			// interior border offsets between them. It ends early once both remainders are 0 or
			// less.
			float specifiedWidth = Math.Max(0, cell.SpecifiedWidth);
			// minimum required by all spanned columns.
			float minimumWidth = Math.Max(specifiedWidth, cell.GetMinimumWidth());
			// Maximum off all the spanned columns.
			float maximumWidth = specifiedWidth > 0 ? specifiedWidth : cell.GetMaximumContentWidth();

			// Determine the remaining width that will be divided over the columns
			// that the cell spans
			int spanned = 0;
			// For example, with separate borders and spacing 60, a cell needing 1200 over columns
			// with minimums 500 and 400 leaves 1200 - 500 - 400 - 60 = 240. Over 2 spanned
			// columns, that is 120 each.
			for (int j = cell.ColumnIndex; j < cell.ColumnIndex + cell.ColumnSpan && (minimumWidth > 0 || maximumWidth > 0); j++)
			{
				InlineBox column = columns[j] as InlineBox;

				// Columns marked IsCollapsed still reduce the remainders, but they do not count
				// among the columns that share them.
				minimumWidth -= column.PaddingWidth;
				maximumWidth -= column.MaxWidthValue;
				if (!haveBorders && borderSpacingWidth > 0 && spanned > 0)
				{
					minimumWidth -= borderSpacingWidth;
					maximumWidth -= borderSpacingWidth;
				}
				// if the style cares about borders account for the borders.
				if (haveBorders)
				{
					if (j > cell.ColumnIndex)
					{
						minimumWidth -= column.RightOffset;
						maximumWidth -= column.RightOffset;
					}

					if (j < cell.ColumnIndex + cell.ColumnSpan - 1)
					{
						minimumWidth -= column.GapAfter;
						maximumWidth -= column.GapAfter;
					}
				}

				// Do not count columns containing fixed width cells
				// toward the number of columns dividing the gap
				if (!column.IsCollapsed)
				{
					spanned++;
				}
			}

			// If there is nothing remaining. Then assume that this one
			// is done.
			if (spanned == 0)
			{
				// If every spanned column was collapsed, or the loop never ran, there is nothing
				// to share. Negative remainders pass through unchanged, and the caller ignores
				// them.
				return (0, 0);
			}

			// divide up the remaining left over space including borders.
			if (minimumWidth > 0)
			{
				minimumWidth /= spanned;
			}
			if (maximumWidth > 0)
			{
				maximumWidth /= spanned;
			}

			return (minimumWidth, maximumWidth);
		}

		/// <summary>
		/// Recurses through nested row groups so that LayoutRowBorderFixed sees every row in
		/// document order.
		/// </summary>
		private static void LayoutRowGroupBorderFixed(FlowBox parent, TableBox table)
		{
			if (parent.Children.Count == 0)
			{
				return;
			}

			IEnumerator children = parent.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			LayoutBox2 box = (LayoutBox2)children.Current;

			while (notAtEnd && box != null)
			{
				if (box is FlowBox)
				{
					LayoutRowGroupBorderFixed(box as FlowBox, table);
				}
				else
				{
					LayoutRowBorderFixed(box as PageFlowBox, table);
				}
				notAtEnd = children.MoveNext();
				box = notAtEnd ? children.Current as LayoutBox2 : null;
			}
		}

		/// <summary>
		/// Attaches each cell to the Children list of the first column it covers, records the
		/// cell's ColumnIndex and RowIndex, and sets up row spans for the rows below.
		/// </summary>
		private static void LayoutRowBorderFixed(PageFlowBox parent, TableBox table)
		{
			IEnumerator children = parent.Children.GetEnumerator();
			bool notAtEnd = children.MoveNext();
			if (!notAtEnd)
			{
				return;
			}

			LayoutBox2 box = (LayoutBox2)children.Current;

			int column = 0;
			int rowIndex = TableBox.GetRowIndex(table, parent);
			while (notAtEnd && box != null && column < table.Columns.Count)
			{
				InlineBox ci;
				for (ci = table.Columns[column] as InlineBox; ci.SpanCount > 0 && table.Columns.Count > (column + 1); column++, ci = table.Columns[column] as InlineBox)
				{
					// Skip the columns covered by row spanning cells.
					ci.SpanCount--;
				}

				// The skip loop stops at the last column, so a cell in a row full of covered
				// columns lands there.
				ci.Children.Add(box);

				TableCell2 cell = (TableCell2)box;
				cell.ColumnIndex = column; // record the index of the current column
				cell.RowIndex = rowIndex;

				int spanWidth = cell.ColumnSpan;
				// Every column the cell covers gets SpanCount = RowSpan - 1. For example, a cell
				// spanning 2 columns and 3 rows makes both columns skipped in the next two rows.
				if (cell.RowSpan > 1)
				{
					ci.SpanCount = cell.RowSpan - 1;
				}
				while (spanWidth > 1)
				{
					column++;
					ci = table.Columns[column] as InlineBox;
					spanWidth--;
					if (cell.RowSpan > 1)
					{
						ci.SpanCount = cell.RowSpan - 1;
					}
				}

				column++;
				notAtEnd = children.MoveNext();
				box = notAtEnd ? children.Current as LayoutBox2 : null;
			}

			for (; column < table.Columns.Count; column++)
			{
				InlineBox ci = table.Columns[column] as InlineBox;
				if (ci.SpanCount > 0)
				{
					ci.SpanCount--;
				}
			}
		}

		/// <summary>
		/// Marks a range and every descendant as All, except ranges already Complete, which keep
		/// their status.
		/// </summary>
		private static void MarkAll(LayoutBox range)
		{
			if (range.Status != BoxLayoutStatus.Complete)
			{
				range.Status = BoxLayoutStatus.All;
			}

			if (range.HasChildren)
			{
				foreach (LayoutBox childRange in range.Children)
				{
					MarkAll(childRange);
				}
			}
		}

		/// <summary>
		/// Decides how much of a box fits in the vertical slice given by availableSize, and records
		/// the outcome in the matching range tree. It returns None when the box is placed in full,
		/// Soft when it continues in the next slice, and Hard for a forced break. dirtyAnchor holds
		/// the negative offset of the slice top, fullSize grows to the extent of the content
		/// placed, and boxAnchor tracks the far edges. Children with children of their own recurse
		/// with the matching child range; leaf children are tested one at a time against the slice
		/// bottom.
		/// </summary>
		private static BreakType SplitBoxVert(
			IPageBreakSettings box, SizeF availableSize, ref LayoutStatus layoutStatus,
			ref PointF dirtyAnchor, ref SizeF fullSize,
			LayoutBox range, ref PointF boxAnchor)
		{
			// A Complete range was placed in an earlier slice and is passed over.
			if (range.Status == BoxLayoutStatus.Complete)
			{
				return BreakType.None;
			}

			ILineLayout flow = box as ILineLayout;

			PointF location = GetAbsoluteLocation(box as LayoutBox2);
			LayoutBox2 current = box as LayoutBox2;
			bool forceRangeSpan = false;

			// While nothing has been placed yet, the slice top moves to this box. For example, a
			// box at Y 300 inside a container at Y 1000 gives dirtyAnchor.Y = -1300, and the slice
			// bottom is then 1300 + availableSize.Height. forceRangeSpan later lets this box keep
			// lines that the orphans rule would otherwise push away.
			if ((layoutStatus & LayoutStatus.SomeContent) == 0)
			{
				forceRangeSpan = true;
				dirtyAnchor.Y = -current.Location.Y;

				for (LayoutBox2 parent = current.Container as LayoutBox2; parent != null; parent = parent.Container as LayoutBox2)
				{
					dirtyAnchor.Y -= parent.Location.Y;
				}
			}

			// page-break-before counts only once some content is in the slice; at the top of a
			// slice, a break would leave the slice empty.
			if ((layoutStatus & LayoutStatus.SomeContent) != 0 && box != null && box.PageBreakBefore == PageBreak.Always)
			{
				return BreakType.Hard;
			}

			SizeF boxSize = current.Size;

			// A range that was split before skips both the whole-box test and the horizontal
			// extent update.
			bool forcedSplit = IsPartiallyLaidOut(range);

			if (!forcedSplit)
			{
				// boxAnchor.X becomes the box's right edge relative to the slice, or the slice's
				// right edge, depending on the comparison.
				if (FloatComparer.IsGreaterOrEqual(location.X + boxSize.Width, -dirtyAnchor.X + availableSize.Width))
				{
					boxAnchor.X = Math.Max(boxAnchor.X, (location.X + boxSize.Width) + dirtyAnchor.X);
				}
				else
				{
					boxAnchor.X = -dirtyAnchor.X + availableSize.Width;
				}
			}

			if (FloatComparer.IsGreaterOrEqual((location.Y + boxSize.Height), -dirtyAnchor.Y + availableSize.Height))
			{
				boxAnchor.Y = Math.Max(boxAnchor.Y, (location.Y + boxSize.Height) + dirtyAnchor.Y);
			}

			if (!forcedSplit)
			{
				// A box that cannot overflow and passes the bottom test as a whole is marked All
				// throughout. It grows the extents and returns, yielding Hard only when
				// page-break-after is Always.
				if ((box == null || !box.ContentCanOverflow)
					&& FloatComparer.IsGreaterOrEqual((location.Y + boxSize.Height), (-dirtyAnchor.Y + availableSize.Height)))
				{
					MarkAll(range);
					layoutStatus |= LayoutStatus.SomeContent;
					fullSize.Width = Math.Max(fullSize.Width, (location.X + boxSize.Width) + dirtyAnchor.X);
					fullSize.Height = Math.Max(fullSize.Height, (location.Y + boxSize.Height) + dirtyAnchor.Y);
					boxAnchor.Y = Math.Max(boxAnchor.Y, (location.Y + boxSize.Height) + dirtyAnchor.Y);

					if (box != null && box.PageBreakAfter == PageBreak.Always)
					{
						return BreakType.Hard;
					}

					return BreakType.None;
				}

				// A box that starts below the page bottom is reset and reported as a soft break
				// (this FloatComparer's IsGreaterOrEqual(a, b) tests a <= b).
				if (!FloatComparer.IsGreaterOrEqual(location.Y, -dirtyAnchor.Y + availableSize.Height))
				{
					// The box is left untouched, so the next slice starts it afresh.
					range.Status = BoxLayoutStatus.None;
					return BreakType.Soft;
				}
			}

			// idx walks range.Children in step with the nested children only. Leaf children before
			// StartIndex were placed earlier and are skipped. pageBreaks counts the leaf children
			// placed in this slice and is compared with the orphans and widows minimums.
			int idx = 0;
			int idxWdg = range.StartIndex;
			bool layoutComplete = false;
			bool hardPageBreak = true;
			int orphans = 0;
			int widows = 0;
			int pageBreaks = 0;
			bool avoidBreaking = false;
			if (box != null)
			{
				orphans = box.OrphanMinimum;
				widows = box.WidowMinimum;
				// avoidBreaking starts false, so this stays false and the avoid branches never
				// run: page-break-inside is avoid by default, so honouring it would keep every box
				// from splitting.
				avoidBreaking = avoidBreaking && box.PageBreakInside == PageBreak.Avoid;
			}

			bool widgetComplete = false;

			// Spans are collected only when the box is a FlowBox. Each child is read as a
			// PageFlowBox and its MaxColumnSpan is stored for DetectWidgetSpan.
			int[] spans = (box is FlowBox)
				? new int[box.SortedChildren.Count]
				: null;

			for (int i = 0; i < box.SortedChildren.Count; ++i)
			{
				LayoutBox2 child = box.SortedChildren[i];

				if (spans != null)
				{
					spans[i] = ((PageFlowBox)child).MaxColumnSpan;
				}

				IPageBreakSettings childBox = child as IPageBreakSettings;

				if (childBox != null && childBox.SortedChildren.Count > 0)
				{
					// Only a child range that is not yet Complete is recursed into. idx advances
					// for every nested child, so ranges stay paired with children.
					if (idx < range.Children.Count && range.Children[idx].Status != BoxLayoutStatus.Complete)
					{
						BreakType subtype = SplitBoxVert(
							childBox, availableSize, ref layoutStatus,
							ref dirtyAnchor, ref fullSize, range.Children[idx],
							ref boxAnchor);

						fullSize.Width = Math.Max(fullSize.Width, (location.X + boxSize.Width) + dirtyAnchor.X);
						// None marks progress and extends EndIndex. Soft clears hardPageBreak. Any
						// other result derives this range's status from its children and sets
						// widgetComplete, which makes the method return Hard after the loop
						// finishes.
						if (subtype == BreakType.None)
						{
							fullSize.Height = Math.Max(fullSize.Height, (location.Y + boxSize.Height) + dirtyAnchor.Y);
						}
						else
						{
							fullSize.Height = Math.Max(fullSize.Height, (location.Y + fullSize.Height) + dirtyAnchor.Y);
						}

						if (subtype == BreakType.Soft)
						{
							hardPageBreak = false;
						}
						else if (subtype == BreakType.None)
						{
							layoutComplete = true;
							range.EndIndex = Math.Max(range.EndIndex, i);
							if (FloatComparer.IsGreaterOrEqual((location.Y + child.Location.Y) + child.Size.Height, -dirtyAnchor.Y + availableSize.Height))
							{
								boxAnchor.Y = Math.Max(boxAnchor.Y, ((location.Y + child.Location.Y) + child.Size.Height) + dirtyAnchor.Y);
							}
						}
						else
						{
							hardPageBreak = !range.Children.Any(x => x.Status == BoxLayoutStatus.None || x.Status == BoxLayoutStatus.Some);
							layoutComplete = range.Children.Any(x => x.Status != BoxLayoutStatus.None);
							range.EndIndex = Math.Max(range.EndIndex, i);
							range.Status = hardPageBreak ? BoxLayoutStatus.All : layoutComplete ? BoxLayoutStatus.Some : BoxLayoutStatus.None;
							widgetComplete = true;
						}
					}

					++idx;
					continue;
				}

				if (avoidBreaking)
				{
					hardPageBreak = false;
					continue;
				}

				if (i < idxWdg)
				{
					continue;
				}

				// For a flow whose line count does not exceed the larger of the widows minimum and
				// the lines placed so far, the line walk stops when the box as a whole passes the
				// bottom test.
				if (flow != null
					&& Math.Max(widows, pageBreaks) >= flow.Lines.Count)
				{
					if (FloatComparer.IsGreaterOrEqual((location.Y + boxSize.Height), -dirtyAnchor.Y + availableSize.Height))
					{
						break;
					}

					hardPageBreak = false;
				}

				// If nothing has been placed yet, the slice top moves to this leaf child's
				// absolute top.
				if ((layoutStatus & LayoutStatus.SomeContent) == 0)
				{
					dirtyAnchor.Y = -child.Location.Y;
					for (LayoutBox2 parent = child.Container as LayoutBox2; parent != null; parent = parent.Container as LayoutBox2)
					{
						dirtyAnchor.Y -= parent.Location.Y;
					}
				}

				boxSize = child.Size;
				// A child that does not pass the bottom test and does not ask to be split is not
				// placed.
				if (!FloatComparer.IsGreaterOrEqual((location.Y + (child.Location.Y + boxSize.Height)), -dirtyAnchor.Y + availableSize.Height)
					&& child.ForceToSplit(availableSize.Height) == false)
				{
					hardPageBreak = false;
					// If enough lines for the orphans minimum are already placed, or this box
					// began the slice, scanning goes on with the next child.
					if (pageBreaks >= orphans || forceRangeSpan)
					{
						continue;
					}

					// Otherwise the whole box is rolled back to the next slice. For example, with
					// orphans 2 and only one line placed, EndIndex becomes -1 and the status None.
					range.EndIndex = -1;
					range.Status = BoxLayoutStatus.None;
					break;
				}

				// A placed child marks the slice as holding content, grows the extents, and moves
				// EndIndex to this child.
				layoutStatus |= LayoutStatus.SomeContent;
				fullSize.Width = Math.Max(fullSize.Width, (location.X + boxSize.Width) + dirtyAnchor.X);
				fullSize.Height = Math.Max(fullSize.Height, (location.Y + (child.Location.Y + boxSize.Height)) + dirtyAnchor.Y);
				if (layoutComplete)
				{
					if (FloatComparer.IsGreaterOrEqual((location.Y + child.Location.Y) + child.Size.Height, -dirtyAnchor.Y + availableSize.Height))
					{
						boxAnchor.Y = Math.Max(boxAnchor.Y, ((location.Y + child.Location.Y) + child.Size.Height) + dirtyAnchor.Y);
					}
				}

				range.Status = BoxLayoutStatus.Some;
				range.EndIndex = i;
				layoutComplete = true;
				++pageBreaks;
			}

			// A forced break from a nested child overrides the status computed below.
			if (widgetComplete)
				return BreakType.Hard;
			if (spans != null)
			{
				DetectWidgetSpan(box, range, spans);
			}

			// When child ranges exist, the final status comes from them. It is All only if none of
			// them is None or Some.
			if (range.HasChildren)
			{
				hardPageBreak = !range.Children.Any(x => x.Status == BoxLayoutStatus.None || x.Status == BoxLayoutStatus.Some);
				if (!hardPageBreak)
					layoutComplete = range.Children.Any(x => x.Status != BoxLayoutStatus.None);
			}

			range.Status = hardPageBreak ? BoxLayoutStatus.All : (layoutComplete ? BoxLayoutStatus.Some : BoxLayoutStatus.None);

			if (range.Status != BoxLayoutStatus.All)
			{
				return avoidBreaking ? BreakType.Hard : BreakType.Soft;
			}

			return BreakType.None;
		}

		/// <summary>
		/// Runs after a row group is split. It finds the first child range that is not Complete,
		/// which is the row where the split fell, and does nothing if there is no such row or it is
		/// the first one. The earlier rows are then settled according to whether a row-spanning
		/// cell reaches past the split.
		/// </summary>
		private static void DetectWidgetSpan(IPageBreakSettings box, LayoutBox range, int[] spans)
		{
			// Inside the split row, cells that were Complete become All, and their contents become
			// Complete.
			LayoutBox widget = range.Children.FirstOrDefault(x => x.Status != BoxLayoutStatus.Complete);
			if (widget == null)
				return;
			int iRange = range.Children.IndexOf(widget);
			if (iRange <= 0)
				return;

			for (int j = 0; j < widget.Children.Count; j++)
			{
				LayoutBox elementRange = widget.Children[j];
				if (elementRange.Status != BoxLayoutStatus.Complete)
					continue;
				elementRange.Status = BoxLayoutStatus.All;
				for (int i = 0; i < elementRange.Children.Count; i++)
				{
					elementRange.Children[i].Status = BoxLayoutStatus.Complete;
				}
			}

			// An earlier row whose span reaches past the split, i + span > iRange, is marked All.
			// For example, with the split at row 3, row 2 with span 2 reaches 4 > 3. Its cells
			// with RowSpan 1 become Complete; a cell spanning 2 rows also reaches 4, so it becomes
			// All with its contents Complete.
			for (int i = 0; i < iRange; i++)
			{
				LayoutBox elementRange = range.Children[i];
				int span = spans[i];
				if (span > 1 && i + span > iRange)
				{
					// mark widget as done as this range belongs to it.
					elementRange.Status = BoxLayoutStatus.All;
					for (int j = 0; j < elementRange.Children.Count; j++)
					{
						LayoutBox columnRange = elementRange.Children[j];
						int widgetSpan = ((TableCell2)((PageFlowBox)box.SortedChildren[i]).SortedChildren[j]).RowSpan;
						if (widgetSpan <= 1 || i + widgetSpan <= iRange)
						{
							columnRange.Status = BoxLayoutStatus.Complete;
						}
						else
						{
							// force to split
							columnRange.Status = BoxLayoutStatus.All;
							for (int k = 0; k < columnRange.Children.Count; k++)
								columnRange.Children[k].Status = BoxLayoutStatus.Complete;
						}
					}
				}
				else
				{
					elementRange.Status = BoxLayoutStatus.Complete;
				}
			}
		}

		/// <summary>
		/// Produces the next fragment of range. In horizontal mode with a slice pending, the stored
		/// offset and size are reused, and only the need for another horizontal slice is decided.
		/// Otherwise the status tree is cloned, and SplitBoxVert runs over the containing block
		/// from a fresh state with the offset starting at zero. The clone, not range.BoxStatus,
		/// goes into the result.
		/// </summary>
		internal static LayoutResult ContinueHorizontalFragment(
			FormattedContentRange range, LayoutDirection direction, SizeF availableSize, ref bool hasMore)
		{
			bool horizontal = (direction & LayoutDirection.Horizontal) != 0;
			PointF offsetPosition = PointF.Empty;
			SizeF fullSize = SizeF.Empty;
			LayoutStatus layoutStatus = LayoutStatus.None;

			if (horizontal)
			{
				// A pending hasMore is consumed here and answered with a Complete result the size
				// of the owner container.
				if (hasMore || range.HorizontalStart >= 0)
				{
					if (hasMore)
					{
						hasMore = false;
						return new LayoutResult(range,
							LayoutStatus.Complete, new SizeF(range.OwnerContainer.Width.ToTwips(), range.OwnerContainer.Height.ToTwips()));
					}

					offsetPosition = range.Offset;
					fullSize = range.ActualSize;
					float horzStart = range.HorizontalStart;
					float horzEnd = range.HorizontalWidth;
					// Content wider than the slice end means another horizontal slice is still
					// needed (this FloatComparer's IsLess(a, b) tests a > b).
					if (FloatComparer.IsLess((fullSize.Width - (horzStart + horzEnd)), 0))
					{
						// we have to do another horizontal range
						layoutStatus |= LayoutStatus.ContinueHorizontally;
						if ((layoutStatus & LayoutStatus.Complete) != 0)
						{
							layoutStatus &= ~LayoutStatus.Complete;
						}
						layoutStatus |= LayoutStatus.SomeContent;
					}
					else if (!range.HasMoreVertical)
					{
						layoutStatus = LayoutStatus.Complete;
					}
					else
					{
						layoutStatus |= LayoutStatus.SomeContent;
					}
					return new LayoutResult(new FormattedContentRange(range.Range, range.OwnerContainer, range.BoxStatus, offsetPosition, layoutStatus, fullSize, PointF.Empty, horzStart, horzEnd, range.HasMoreVertical), layoutStatus, new SizeF(Math.Min(availableSize.Width, horzEnd), availableSize.Height));
				}
			}

			hasMore = false;

			LayoutBox block = range.BoxStatus.Clone() as LayoutBox;
			var anchor = new PointF();

			if (range.OwnerContainer.ContainingBlock != null)
			{
				// offsetPosition starts empty and comes back holding the slice's top offset.
				SplitBoxVert(
					range.OwnerContainer.ContainingBlock,
					availableSize,
					ref layoutStatus,
					ref offsetPosition,
					ref fullSize,
					block, ref anchor);
			}

			if (fullSize.Width > range.OwnerContainer.Width.ToTwips())
			{
				fullSize.Width = range.OwnerContainer.Width.ToTwips();
			}

			// Complete when every part was placed; otherwise the flags ask the caller for another
			// vertical fragment.
			if (block.Status == BoxLayoutStatus.All)
			{
				layoutStatus = LayoutStatus.Complete;
			}
			else
			{
				layoutStatus |= LayoutStatus.ContinueVertically
					| LayoutStatus.ForcedVerticalPageBreak;
			}

			if (FloatComparer.IsLess(fullSize.Width, availableSize.Width))
			{
				float horzStart = 0;
				float horzEnd = availableSize.Width;

				// we have to do another horizontal range
				layoutStatus |= LayoutStatus.ContinueHorizontally;
				if ((layoutStatus & LayoutStatus.Complete) != 0)
				{
					layoutStatus &= ~LayoutStatus.Complete;
					layoutStatus |= LayoutStatus.SomeContent;
				}
				return new LayoutResult(
					new FormattedContentRange(
						range.Range, range.OwnerContainer, block, offsetPosition,
						layoutStatus, fullSize, anchor, horzStart, horzEnd,
						(layoutStatus & LayoutStatus.ForcedVerticalPageBreak) != 0),
					layoutStatus,
					new SizeF(availableSize.Width, Math.Min(availableSize.Height, fullSize.Height)));
			}

			return new LayoutResult(
				new FormattedContentRange(range.Range, range.OwnerContainer, block, offsetPosition, layoutStatus, fullSize, anchor),
				layoutStatus, new SizeF(fullSize.Width, fullSize.Height));
		}

		/// <summary>
		/// Builds the next fragment from offsets and sizes already stored in range, without
		/// splitting again. It updates range's Start/End range fields in place, using -1 as the
		/// reset marker.
		/// </summary>
		internal static LayoutResult ContinueVerticalFragment(
			FormattedContentRange range, LayoutDirection direction, SizeF availableSize, ref bool hasMore)
		{
			bool horizontal = (direction & LayoutDirection.Horizontal) != 0;
			bool spanningDetected = false;
			float horzStart = range.HorizontalStart;
			float horzEnd = range.HorizontalWidth;

			// As in the horizontal variant, a pending hasMore returns at once with a Complete
			// result the size of the owner container.
			if (horizontal && (hasMore || range.HorizontalStart >= 0))
			{
				if (hasMore)
				{
					hasMore = false;
					return new LayoutResult(range,
						LayoutStatus.Complete, new SizeF(range.OwnerContainer.Width.ToTwips(), range.OwnerContainer.Height.ToTwips()));
				}
			}

			// Content wider than a defined owner width is capped to it; an undefined width leaves
			// it as it is.
			hasMore = false;
			LayoutStatus layoutStatus = range.Status;
			PointF offsetPosition = range.Offset;
			SizeF fullSize = range.ActualSize;
			PointF anchor = range.BottomRight;
			LayoutBox block = range.BoxStatus;
			if (fullSize.Width > range.OwnerContainer.Width.ToTwips())
			{
				if (!range.OwnerContainer.Width.IsUndefined)
				{
					fullSize.Width = range.OwnerContainer.Width.ToTwips();
				}
			}

			if (!horizontal)
			{
				if (block.Status == BoxLayoutStatus.All)
				{
					layoutStatus = LayoutStatus.Complete;
				}
				else
				{
					layoutStatus |= LayoutStatus.ContinueVertically
						| LayoutStatus.ForcedVerticalPageBreak;
				}
			}

			// These are the total extents, including the absolute offset. For example, an offset Y
			// of -5000 and a full height of 2000 give 7000.
			float width = Math.Abs(offsetPosition.X) + fullSize.Width;
			float height = Math.Abs(offsetPosition.Y) + fullSize.Height;

			// An unset end, 0 or less, takes the full extent.
			if (range.EndHorzRange <= 0)
			{
				range.EndHorzRange = width;
			}

			if (range.EndVertRange <= 0)
			{
				range.EndVertRange = height;
			}

			SizeF currentDirtySize = new SizeF(
				range.EndHorzRange - range.StartHorzRange,
				range.EndVertRange - range.StartVertRange);

			// The part that is not yet shown cannot be wider than the available width; clamping it
			// marks the fragment as spanning.
			if (availableSize.Width > 0 && currentDirtySize.Width > availableSize.Width)
			{
				currentDirtySize.Width = availableSize.Width;
				range.EndHorzRange = range.StartHorzRange + availableSize.Width;
				spanningDetected = true;
			}

			// we are moving onto a new horizontal range
			if (direction != LayoutDirection.Horizontal && !spanningDetected)
			{
				// When moving on, the horizontal end is reset; when spanning, the vertical end is
				// reset so that the same vertical range repeats.
				range.EndHorzRange = -1;
			}
			else
			{
				// spanning - stay on the current vertical range
				range.EndVertRange = -1;
			}

			// For example, an anchor Y of 1800 with an offset Y of -5000 gives an end of 6800.
			if (availableSize.Height > 0 && currentDirtySize.Height > availableSize.Height)
			{
				currentDirtySize.Height = availableSize.Height;
				range.EndVertRange = anchor.Y - offsetPosition.Y;
			}

			// In pure horizontal mode with a vertical end set, the range is replaced by a
			// StaticRange at that end.
			if (FloatComparer.IsLess(range.EndHorzRange, width))
			{
				if (direction == LayoutDirection.Horizontal && range.EndVertRange > 0)
				{
					range.Range =
						new FormattedContentRange.StaticRange(range.EndVertRange);
				}
				else
				{
					range.EndHorzRange = -1;
				}
			}

			// Ends that fall within the extents are reset to -1.
			if (FloatComparer.IsLessOrEqual(range.EndVertRange, height))
			{
				range.EndVertRange = -1;
			}

			if (FloatComparer.IsLessOrEqual(range.EndHorzRange, width))
			{
				range.EndHorzRange = -1;
			}

			// In horizontal mode, the range's own status tree and horizontal slice are passed on,
			// sized to the available space.
			if (horizontal)
			{
				return new LayoutResult(
					new FormattedContentRange(
						range.Range, range.OwnerContainer, range.BoxStatus, offsetPosition,
						layoutStatus, fullSize, anchor, horzStart, horzEnd, range.HasMoreVertical),
					layoutStatus,
					new SizeF(availableSize.Width, availableSize.Height));
			}

			// check for a wide block - like a table
			if (availableSize.Width > 0 && FloatComparer.IsLess(fullSize.Width, availableSize.Width))
			{
				horzStart = 0;
				horzEnd = availableSize.Width;

				// we have to do another horizontal range
				layoutStatus |= LayoutStatus.ContinueHorizontally;
				if ((layoutStatus & LayoutStatus.Complete) != 0)
				{
					layoutStatus &= ~LayoutStatus.Complete;
					layoutStatus |= LayoutStatus.SomeContent;
				}
				return new LayoutResult(
					new FormattedContentRange(
						range.Range, range.OwnerContainer, block, offsetPosition,
						layoutStatus, fullSize, anchor, horzStart, horzEnd,
						(layoutStatus & LayoutStatus.ForcedVerticalPageBreak) != 0),
					layoutStatus,
					new SizeF(availableSize.Width, availableSize.Height));
			}

			return new LayoutResult(
				new FormattedContentRange(range.Range, range.OwnerContainer, block, offsetPosition, layoutStatus, fullSize, anchor), layoutStatus, new SizeF(fullSize.Width, fullSize.Height));
		}

		/// <summary>
		/// Y sums the box and all its containers, while X sums only the containers. For example, a
		/// box at (100, 50) in a container at (200, 300) gives (200, 350).
		/// </summary>
		private static PointF GetAbsoluteLocation(LayoutBox2 box)
		{
			PointF result = PointF.Empty;
			result.Y = box.Location.Y;
			for (LayoutBox2 parent = box.Container as LayoutBox2; parent != null; parent = parent.Container as LayoutBox2)
			{
				result.X += parent.Location.X;
				result.Y += parent.Location.Y;
			}

			return result;
		}

		/// <summary>
		/// Complete counts as partly laid out and None does not. Other ranges count if they resume
		/// after their first child, or if any descendant counts.
		/// </summary>
		private static bool IsPartiallyLaidOut(LayoutBox range)
		{
			if (range.Status == BoxLayoutStatus.Complete)
			{
				return true;
			}

			if (range.Status == BoxLayoutStatus.None)
			{
				return false;
			}

			// The StartIndex test applies only when ChildCount is 0 or more.
			if (range.ChildCount >= 0)
			{
				if (range.StartIndex > 0)
				{
					return true;
				}
			}

			if (range.HasChildren)
			{
				foreach (LayoutBox childRange in range.Children)
				{
					if (IsPartiallyLaidOut(childRange))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Hard is a forced break, Soft means the content continues in the next slice, and None
		/// means the box was placed in full.
		/// </summary>
		private enum BreakType
		{
			Hard,
			Soft,
			None
		}
	}
}
