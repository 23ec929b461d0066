/*
 * Lays out and paints one table cell of HTML-formatted text. The constructors read rowspan,
 * colspan, the table's cellpadding and border attributes and vertical-align into spacing and
 * fields. MeasureContent runs inline or block layout within the given size and stores the result
 * that Size and MaxSize report afterwards. The min/max width methods measure the cell's lines for
 * column sizing, and AlignVertically later shifts line boxes inside the final height. Draw paints
 * the background (cell, else row, else column colour), the children allowed by the page status,
 * and then the borders; CellSpanLayout reads the eight neighbouring grid positions to decide how
 * border lines extend at corners.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes.Tables;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class TableCell2 : HtmlBox
	{
		/// <summary>
		/// Scale from the pixel counts in the table's cellpadding and border attributes to layout
		/// units; 1 px becomes 15 units, so cellpadding="4" gives 60.
		/// </summary>
		private const int TwipsPerPixel = 15;

		/// <summary>
		/// Result of the last MeasureContent, possibly overwritten by SetHeight; this is what Size
		/// returns.
		/// </summary>
		private SizeF size;
		/// <summary>
		/// Marks that SpecifiedWidth has been computed, so the value is resolved on the first read
		/// and then reused, even when it is -1.
		/// </summary>
		private bool specifiedWidthResolved;
		/// <summary>
		/// Cached width from CSS; -1 means no usable width was given.
		/// </summary>
		private float specifiedWidth = -1;
		/// <summary>
		/// Set once by the constructors and read by AlignVertically through VerticalAlign.
		/// </summary>
		private VerticalAlignment verticalAlignment;
		/// <summary>
		/// Rowspan and colspan are always at least 1 after the constructor.
		/// </summary>
		private int rowSpan = 1;
		private int colSpan = 1;
		/// <summary>
		/// Grid position of the cell; -1 until assigned through ColumnIndex and RowIndex. A column
		/// index outside the table makes CellSpanLayout.FromCell return null, so no borders are
		/// drawn.
		/// </summary>
		private int columnIndex = -1;
		private int rowIndex = -1;
		/// <summary>
		/// Available size from the last MeasureContent; while non-empty, MaxSize returns it instead
		/// of the base value, so ChildSize follows the size the cell was measured at.
		/// </summary>
		private SizeF measureSize = SizeF.Empty;

		/// <summary>
		/// The element-based constructor parses spans, merges table attributes into the cell's
		/// spacing and resolves vertical alignment.
		/// </summary>
		public TableCell2(StyledElement element, ILayoutBox parent, RenderContext context) : base((XmlNode)element, parent, BoxType.Block, context)
		{
			// Cells get zero margins on all four sides.
			Spacing.margins = new float[4];
			if (element.HasAttribute("rowspan"))
			{
				// A failed parse resets the span to 1, and the following check also turns "0" or
				// "-2" into 1.
				if (!BackgroundParser.TryParseInt32(element.GetAttribute("rowspan"), out rowSpan))
				{
					rowSpan = 1;
				}
				if (rowSpan <= 0)
				{
					rowSpan = 1;
				}
			}
			if (element.HasAttribute("colspan"))
			{
				// Same rule as rowspan: unparsable or non-positive colspan becomes 1.
				if (!BackgroundParser.TryParseInt32(element.GetAttribute("colspan"), out colSpan))
				{
					colSpan = 1;
				}
				if (colSpan <= 0)
				{
					colSpan = 1;
				}
			}

			// Table attributes only apply when a TableBox is found among the ancestors.
			if (ParentTable != null)
			{
				var tableElement = ParentTable.Content.Element as XmlElement;
				// The cellpadding attribute is used only when every CSS padding is zero, so any
				// explicit CSS padding wins. An unparsable value counts as 0, giving zero padding.
				if (Spacing.paddings != null)
				{
					// Handle cellpadding
					if (Spacing.paddings.All(value => value == 0) && tableElement != null && tableElement.HasAttribute("cellpadding"))
					{
						int padding;
						int cellpadding = TwipsPerPixel * (int.TryParse(tableElement.GetAttribute("cellpadding"), out padding) ? padding : 0);
						Spacing.paddings = new float[] { cellpadding, cellpadding, cellpadding, cellpadding };
						// Pushes the new padding into the line layout; borders are not included
						// here.
						ApplySpacing();
					}
				}

				// When the table's border spacing is not collapsed, padding is applied to the line
				// layout again, unless this box is an InlineBlockLayout.
				if (!ParentTable.BorderSpacing.IsCollapsed && !(this is InlineBlockLayout))
				{
					ApplySpacing();
				}

				// Handle the legacy border attribute on the <table> element.
				if (tableElement != null && tableElement.HasAttribute("border") &&
					double.TryParse(tableElement.GetAttribute("border"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var tableBorderAttr) && tableBorderAttr > 0)
				{
					// Any positive border attribute gives a 1 px (15 unit) solid black border; the
					// attribute's number only decides whether it applies, not how wide the border
					// is.
					var tableBorderStyle = BorderStyle.Solid;
					var tableBorderColor = Color.Black;
					var tableBorderWidth = TwipsPerPixel * 1f;
					// With no border arrays yet, only the width array is created, all four sides
					// set to 15.
					if (Spacing.borderWidths == null)
					{
						Spacing.borderWidths = new[] { tableBorderWidth, tableBorderWidth, tableBorderWidth, tableBorderWidth };
					}
					else
					{
						// Otherwise each side takes the table border only when it compares greater
						// than the cell's own segment, so a cell border that compares equal or
						// greater is kept.
						foreach (BoxSide side in Enum.GetValues(typeof(BoxSide)))
						{
							var thisBorder = new BorderSegment(Spacing, side);
							if (new BorderSegment(tableBorderWidth, tableBorderStyle, tableBorderColor) > thisBorder)
							{
								Spacing.borderWidths[(int) side] = tableBorderWidth;
								Spacing.borderStyles[(int) side] = tableBorderStyle;
								Spacing.borderColors[(int) side] = tableBorderColor;
							}
						}
					}
					// Border widths count as padding only when the table's borders are collapsed;
					// in separate mode they are left out of the inset.
					ApplySpacing(ParentTable.BorderSpacing.IsCollapsed);
				}
			}

			// Maps the computed vertical-align; any value other than top, middle or bottom,
			// including baseline, becomes Middle.
			var verticalAlign = ComputedStyle().GetPropertyValue("vertical-align");
			switch (verticalAlign)
			{
				case "top":
					verticalAlignment = VerticalAlignment.Top;
					break;
				case "middle":
					verticalAlignment = VerticalAlignment.Middle;
					break;
				case "bottom":
					verticalAlignment = VerticalAlignment.Bottom;
					break;
				default:
					verticalAlignment = VerticalAlignment.Middle;
					break;
			}
		}

		/// <summary>
		/// The style-only constructor parses no spans or table attributes, so spans stay 1, and it
		/// always uses baseline alignment.
		/// </summary>
		public TableCell2(ICssStyleDeclaration style, ILayoutBox parent, RenderContext context) : base(style, parent, BoxType.Block, context)
		{
			if (ParentTable != null)
			{
				if (!ParentTable.BorderSpacing.IsCollapsed)
				{
					if (!(this is InlineBlockLayout))
					{
						ApplySpacing();
					}
				}
			}
			verticalAlignment = VerticalAlignment.Baseline;
		}

		public override SizeF MaxSize
		{
			get
			{
				// Before the first MeasureContent the base size is used.
				if (measureSize.IsEmpty)
				{
					return base.MaxSize;
				}
				return measureSize;
			}
		}

		/// <summary>
		/// Sums padding, and optionally border widths, per side into the top-left and bottom-right
		/// insets of the line layout. Example: left padding 60 and left border 15 with
		/// includeBorders give topLeft.Width 75.
		/// </summary>
		private void ApplySpacing(bool includeBorders = false)
		{
			// Empty spacing leaves the line layout's padding untouched.
			if (Spacing.IsEmpty)
			{
				return;
			}
			var topLeft = SizeF.Empty;
			topLeft.Width += Spacing.paddings[(int) BoxSide.Left];
			if (includeBorders)
			{
				topLeft.Width += Spacing.borderWidths[(int) BoxSide.Left];
			}
			topLeft.Height += Spacing.paddings[(int) BoxSide.Top];
			if (includeBorders)
			{
				topLeft.Height += Spacing.borderWidths[(int) BoxSide.Top];
			}
			var bottomRight = SizeF.Empty;
			bottomRight.Width += Spacing.paddings[(int) BoxSide.Right];
			if (includeBorders)
			{
				bottomRight.Width += Spacing.borderWidths[(int) BoxSide.Right];
			}
			bottomRight.Height += Spacing.paddings[(int) BoxSide.Bottom];
			if (includeBorders)
			{
				bottomRight.Height += Spacing.borderWidths[(int) BoxSide.Bottom];
			}

			LineLayout.SetPadding(topLeft, bottomRight);
		}

		/// <summary>
		/// The result comes from the first child only, since the loop returns on its first pass;
		/// with no children the cell never forces a split.
		/// </summary>
		public override bool ForceToSplit(float height)
		{
			foreach (LayoutBox2 child in Children)
			{
				return child.ForceToSplit(height);
			}
			return false;
		}
		
		/// <summary>
		/// Lays the children out inside the available size and returns the cell's measured size; it
		/// also sets the size field and measureSize, so reading MinimumContentWidth re-runs this.
		/// </summary>
		protected override SizeF MeasureContent(SizeF available)
		{
			// Clears lines, floats and positioned boxes from an earlier pass, so measuring the
			// same cell again does not stack content twice.
			if (Lines.Count > 0 || Floats.Count > 0 || PositionedBoxes.Count > 0)
			{
				LineLayout.Reset();
			}

			// Recorded so MaxSize and ChildSize reflect the size of this pass.
			measureSize = available;
			var contentWidth = available.Width;

			LineLayout.MaxSize = available;
			EnsureChildren();

			// Block layout is used only when the first child is a block box; no children or an
			// inline first child means inline layout.
			bool layoutInline = true;
			if (Children.Count > 0)
			{
				if (Children[0].BoxType == BoxType.Block)
				{
					layoutInline = false;
				}
			}
			if (layoutInline)
			{
				LayoutEngine2.LayoutInline(this);
			}
			else
			{
				LayoutEngine2.LayoutBlock(this);
			}

			// Content width excludes horizontal padding, and also border widths when there is no
			// table or its borders are collapsed. Example: available 3000, padding 60+60 and
			// borders 15+15 in collapsed mode give 2850.
			if (!Spacing.IsEmpty)
			{
				contentWidth -= Spacing.paddings[(int) BoxSide.Left] + Spacing.paddings[(int) BoxSide.Right];
				if (ParentTable == null || ParentTable.BorderSpacing.IsCollapsed)
				{
					contentWidth -= Spacing.borderWidths[(int) BoxSide.Left] + Spacing.borderWidths[(int) BoxSide.Right];
				}
			}

			// A height of -1 lets the line layout compute the height from its content.
			size = LineLayout.CalcSize(contentWidth, -1);

			// Anonymous cells have no element, so CSS height is not consulted.
			if (Content == null || Content.Element == null)
			{
				return size;
			}

			// A non-percentage, non-auto CSS height only raises the measured height: content 400
			// with height 300 stays 400, while height 600 gives 600.
			var height = ComputedStyle().GetPropertyCssValue("height");
			if (height != null && ((CssNumericValue) height).PrimitiveType != CssPrimitiveType.Percentage &&
				!"auto".Equals(height.CssText, StringComparison.InvariantCultureIgnoreCase))
			{
				var heightValue = ((CssNumericValue) height).GetAbsoluteValue();
				var tableLayout = ComputedStyle().GetPropertyCssValue("table-layout");
				if (tableLayout != null && "fixed".Equals(tableLayout.CssText))
				{
					// With table-layout fixed in the cell's computed style, the CSS height
					// replaces the measured height even when the content is taller.
					size.Height = heightValue;
				}
				else if (heightValue >= size.Height)
				{
					size.Height = heightValue;
				}
			}

			return size;
		}

		/// <summary>
		/// Overrides the measured height; Size reports it until the next MeasureContent.
		/// </summary>
		internal void SetHeight(float height)
		{
			size.Height = height;
		}

		public override SizeF Size => size;

		/// <summary>
		/// Resolved once per instance and never recomputed, so later changes to the container width
		/// are not reflected.
		/// </summary>
		internal float SpecifiedWidth
		{
			get
			{
				if (specifiedWidthResolved)
				{
					return specifiedWidth;
				}
				specifiedWidthResolved = true;
				specifiedWidth = -1;
				if (Content == null || Content.Element == null)
				{
					return specifiedWidth;
				}

				var width = ComputedStyle().GetPropertyCssValue("width");
				var widthValue = width as CssNumericValue;
				if (widthValue == null)
				{
					return specifiedWidth;
				}

				// Percentages use the container's child width: 25% of 4000 gives 1000.
				if (widthValue.PrimitiveType == CssPrimitiveType.Percentage)
				{
					specifiedWidth = (float) (Container.ChildSize.Width *
									widthValue.GetFloatValue(CssPrimitiveType.Percentage));
					specifiedWidth /= 100.0f;
				}
				else if (!"auto".Equals(width.CssText, StringComparison.InvariantCultureIgnoreCase))
				{
					// Absolute lengths are taken as they are; auto and non-numeric values keep -1.
					specifiedWidth = widthValue.GetAbsoluteValue();
				}
				return specifiedWidth;
			}
		}

		/// <summary>
		/// Borders add to the cell width only when there is no table or its borders are collapsed;
		/// in separate mode this is 0.
		/// </summary>
		private float HorizontalBorderWidth
		{
			get
			{
				float width = 0;
				if (ParentTable == null || ParentTable.BorderSpacing.IsCollapsed)
				{
					if (!Spacing.IsEmpty)
					{
						width = Spacing.borderWidths[(int) BoxSide.Left] + Spacing.borderWidths[(int) BoxSide.Right];
					}
				}
				return width;
			}
		}

		/// <summary>
		/// Left plus right padding, or 0 when spacing is empty.
		/// </summary>
		private float HorizontalPadding
		{
			get
			{
				float padding = 0;
				if (!Spacing.IsEmpty)
				{
					padding = Spacing.paddings[(int) BoxSide.Left] + Spacing.paddings[(int) BoxSide.Right];
				}
				return padding;
			}
		}

		/// <summary>
		/// Finds the widest single piece over all lines, recursing into nested HtmlBoxes and adding
		/// their insets. Example: a line with minimum widths 200 and 350 gives 350.
		/// </summary>
		private static float GetMinimumLinesWidth(HtmlBox box)
		{
			float width = 0;
			foreach (var line in box.Lines)
			{
				foreach (var child in line.Boxes)
				{
					HtmlBox htmlChild = child as HtmlBox;
					if (htmlChild != null)
					{
						// A nested box counts its own widest piece plus its left and right
						// offsets.
						var childWidth = GetMinimumLinesWidth(htmlChild) + htmlChild.TopLeftOffset.Width + htmlChild.BottomRightOffset.Width;
						width = Math.Max(width, childWidth);
					}
					width = Math.Max(width, child.MinimumContentWidth);
				}
			}

			return width;
		}

		/// <summary>
		/// Sums inline boxes along each line, while a block box ends the run. Example: inline 100,
		/// inline 150, block 300, inline 50: the run is 250 when the block arrives, max(300, 250)
		/// gives 300 and the run resets; the final 50 leaves the result at 300.
		/// </summary>
		private static float GetMaximumLinesWidth(HtmlBox box)
		{
			var width = 0.0f;
			foreach (var line in box.Lines)
			{
				var lineWidth = 0.0f;
				foreach (var child in line.Boxes)
				{
					var childWidth = 0.0f;
					HtmlBox htmlChild = child as HtmlBox;
					if (htmlChild != null)
					{
						childWidth = GetMaximumLinesWidth(htmlChild) + htmlChild.TopLeftOffset.Width + htmlChild.BottomRightOffset.Width;
					}
					childWidth = Math.Max(childWidth, child.MaximumContentWidth);
					// A block child closes the current run and starts a new one at zero.
					if (child.BoxType == GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block)
					{
						lineWidth = Math.Max(childWidth, lineWidth);
						width = Math.Max(lineWidth, width);
						lineWidth = 0;
					}
					else
					{
						lineWidth += childWidth;
					}
				}
				// The trailing run after the last block also counts.
				width = Math.Max(lineWidth, width);
			}

			return width;
		}

		/// <summary>
		/// Measures at ChildSize to get the narrowest content width, caps it by a positive
		/// specified width, then adds borders and padding. Example: content minimum 500 with
		/// specified width 300 gives 300 plus the insets.
		/// </summary>
		internal float ComputeMinWidthLayout()
		{
			var previousSize = MaxSize;
			try
			{
				MeasureContent(ChildSize);
			} 
			finally
			{
				// Restores the earlier MaxSize even if measuring throws, so the trial pass does
				// not change the size later layout sees.
				measureSize = previousSize;
			}

			var width = GetMinimumLinesWidth(this);

			// The cap applies only to cells with children and a positive specified width.
			if (Children.Count > 0)
			{
				if (SpecifiedWidth > 0)
				{
					width = Math.Min(width, SpecifiedWidth);
				}
			}

			return width + HorizontalBorderWidth + HorizontalPadding;
		}

		/// <summary>
		/// Measures at the current MaxSize, so reading MinimumContentWidth re-lays out the cell
		/// each time.
		/// </summary>
		internal float ComputeMinimumContentWidth()
		{
			MeasureContent(MaxSize);

			var width = GetMinimumLinesWidth(this);

			// The first child that has no break after it lifts the minimum to its own minimum
			// width plus text-indent; later children are not checked.
			foreach (var child in Children)
			{
				if (!child.ShouldBreakAfter(true) && Content != null && Content.Element != null)
				{
					var insets = BackgroundParser.GetTextIndent(ComputedStyle(), this);
					width = Math.Max(child.MinimumContentWidth + insets, width);
					break;
				}
			}
			// A specified width acts as a floor here, and -1 never wins against a non-negative
			// width.
			return Math.Max(width, SpecifiedWidth) + HorizontalBorderWidth + HorizontalPadding;
		}

		/// <summary>
		/// Uses the lines left by the last layout without measuring again, so the result depends on
		/// an earlier MeasureContent.
		/// </summary>
		internal float ComputeMaximumContentWidth()
		{
			var width = GetMaximumLinesWidth(this);

			// Text-indent is added on each pass of the loop before the comparison with that
			// child's maximum width.
			foreach (var child in Children)
			{
				if (Content != null && Content.Element != null)
				{
					width += BackgroundParser.GetTextIndent(ComputedStyle(), this);
				}
				width = Math.Max(width, child.MaximumContentWidth);
			}
			// As for the minimum, a specified width is a floor and borders and padding are added
			// last.
			return Math.Max(width, SpecifiedWidth) + HorizontalBorderWidth + HorizontalPadding;
		}

		/// <summary>
		/// Both properties compute fresh on every read; there is no cache.
		/// </summary>
		public override float MinimumContentWidth => ComputeMinimumContentWidth();

		public override float MaximumContentWidth => ComputeMaximumContentWidth();
		
		/// <summary>
		/// Minimal status holder that Draw hands to plain children, so the caller's holder is not
		/// changed for them.
		/// </summary>
		private sealed class PageDrawContext : IBoxStatusHolder
		{
			public LayoutBox CurrentBoxStatus
			{
				get;
				set;
			}

			public int CurrentPageNumber
			{
				get;
				set;
			}
		}
		
		/// <summary>
		/// Draws the cell in coordinates relative to its own location; nothing is drawn for
		/// Complete or None status.
		/// </summary>
		public override void Draw(GraphicsRenderContext context, IBoxStatusHolder statusHolder)
		{
			if (statusHolder.CurrentBoxStatus.Status == BoxLayoutStatus.Complete)
			{
				return;
			}

			if (statusHolder.CurrentBoxStatus.Status == BoxLayoutStatus.None)
			{
				return;
			}

			var status = statusHolder.CurrentBoxStatus;
			var bounds = new RectangleF(Location, Size);
			// Paired with the PopState at the end; the prepended translation makes the cell origin
			// (0,0), which is why cellRect starts at zero.
			context.Canvas.PushState();

			// Only change the translation
			context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, bounds.Location.X, bounds.Location.Y, MatrixOrderEx.Prepend);

			// The background comes from the cell, else its row, else its column. Any colour whose
			// alpha equals Transparent's alpha counts as unset.
			var backgroundColor = Color.Transparent;
			if (Content != null && Content.Element != null)
			{
				var cellBackground = ComputedStyle().GetPropertyCssValue("background-color");
				if (cellBackground != null)
				{
					backgroundColor = HtmlBox.GetColor(cellBackground);
				}
			}
			if (backgroundColor.A == Color.Transparent.A)
			{
				var table = ParentTable;
				if (table != null)
				{
					// The row is looked up by RowIndex, so a cell whose RowIndex was never set
					// takes no row colour.
					var row = TableBox.GetRowAt(table, rowIndex);
					if (row != null && row.Content != null && row.Content.Element != null)
					{
						var rowBackground = row.ComputedStyle().GetPropertyCssValue("background-color");
						if (rowBackground != null)
						{
							backgroundColor = HtmlBox.GetColor(rowBackground);
						}
					}
					// The column index is range-checked before indexing the table's columns.
					if (backgroundColor.A == Color.Transparent.A && columnIndex >= 0 && columnIndex < table.Columns.Count)
					{
						var column = table.Columns[columnIndex] as InlineBox2;
						if (column != null && column.Content != null && column.Content.Element != null)
						{
							var columnBackground = column.ComputedStyle().GetPropertyCssValue("background-color");
							if (columnBackground != null)
							{
								backgroundColor = HtmlBox.GetColor(columnBackground);
							}
						}
					}
				}
			}

			// With children, the top border is skipped when BorderPainter.IsLayoutExhausted is
			// false for this status, and the bottom border when HasAllBoxesStatus is false.
			var drawTop = true;
			var drawBottom = true;

			if (SortedChildren.Count > 0)
			{
				if (!BorderPainter.IsLayoutExhausted(this, status))
				{
					drawTop = false;
				}
				if (!BorderPainter.HasAllBoxesStatus(status))
				{
					drawBottom = false;
				}
			}

			// Local rectangle of the cell, shared by the background fill, the clip and the
			// borders.
			var cellRect = new RectangleF(0, 0, Size.Width, Size.Height);
			if (backgroundColor.A != Color.Transparent.A)
			{
				using (var brush = context.Canvas.CreateSolidBrush(backgroundColor))
				{
					context.Canvas.FillRectangle(brush, cellRect);
				}
			}

			// For overflow hidden, a second state is pushed with a clip to the cell; it is popped
			// before the borders, so the borders are not clipped.
			var overflow = ComputedStyle().GetPropertyValue("overflow");
			var clipped = false;
			if ("hidden".Equals(overflow, StringComparison.InvariantCultureIgnoreCase))
			{
				clipped = true;
				context.Canvas.PushState();
				context.Canvas.IntersectClip(cellRect);
			}

			// nestedIndex counts nested page-break containers apart from i, and each one takes the
			// next entry of the status's children.
			int nestedIndex = 0;
			for (int i = 0; i < SortedChildren.Count; i++)
			{
				var nested = SortedChildren[i] as IPageBreakRules;
				// The holder's status is swapped to the child entry for the nested draw and
				// restored afterwards, so later children see the cell's own status.
				if (nested != null && nested.SortedChildren.Count > 0 && status.HasChildren && status.Children.Count > nestedIndex)
				{
					statusHolder.CurrentBoxStatus = statusHolder.CurrentBoxStatus.Children[nestedIndex];
					((LayoutBox2)nested).Draw(context, statusHolder);
					nestedIndex++;
					statusHolder.CurrentBoxStatus = status; // Reset to collection's own status
					continue;
				}

				// Other children are drawn when their index lies between StartIndex and EndIndex,
				// or at or after StartIndex when the status is All.
				if (i >= status.StartIndex)
				{
					if (i <= status.EndIndex || status.Status == GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.All)
					{
						// Each such child gets a fresh All status covering 0 to Int32.MaxValue, so
						// it draws in full.
						var childStatus = new PageDrawContext() {CurrentBoxStatus = new LayoutBox(0, -1, Int32.MaxValue, BoxLayoutStatus.All), CurrentPageNumber = statusHolder.CurrentPageNumber};

						SortedChildren[i].Draw(context, childStatus); // make fake status that can draw child
					}
				}
			}

			if (clipped)
			{
				context.Canvas.PopState();
			}

			// Borders are painted last, over the background and content.
			if (!Spacing.IsEmpty)
			{
				DrawBorders(context, cellRect, drawTop, drawBottom);
			}

			context.Canvas.PopState();
		}
		
		/// <summary>
		/// Chooses which border sides to paint and, when the table's borders are separate, how far
		/// each side reaches into the gaps between cells.
		/// </summary>
		private void DrawBorders(GraphicsRenderContext context, RectangleF bounds, bool drawTop, bool drawBottom)
		{
			// This local flag is true when a parent table exists and its border spacing is not
			// collapsed; only then are lines moved and trimmed using neighbour data.
			var collapsed = ParentTable != null && !ParentTable.BorderSpacing.IsCollapsed;
			// A null layout, from a column index outside the table, means no borders are drawn at
			// all.
			var layout = CellSpanLayout.FromCell(this);
			if (layout == null)
			{
				return;
			}

			EdgeInsets spacing = default(EdgeInsets);
			if (collapsed)
			{
				// Gaps come from the first spanned column on the left, the last spanned column on
				// the right, the first row on top and the last spanned row below. Example:
				// columnIndex 2 with colSpan 3 reads the right gap from column 4.
				if (columnIndex >= 0 && columnIndex < ParentTable.Columns.Count)
				{
					spacing.Left = ((InlineBox2)ParentTable.Columns[columnIndex]).BorderWidth;
					spacing.Right = ((InlineBox2)ParentTable.Columns[columnIndex + colSpan - 1]).Spacing;
					spacing.Top = TableBox.GetRowAt(ParentTable, rowIndex).ContentTop;
					// If the span reaches past the last row, the table's last row supplies the
					// bottom gap.
					spacing.Bottom = (TableBox.GetRowAt(ParentTable, rowIndex + rowSpan - 1) ?? TableBox.FindLastRow(ParentTable)).RowSpacing;
				}
				else
				{
					// An out-of-range column falls back to plain lines on the cell edges.
					collapsed = false;
				}
			}

			// Top and bottom may be skipped for a cell split across pages; left and right are
			// always attempted.
			if (drawTop)
			{
				DrawTopSide(context, bounds, layout.Top, layout.MaxWidths, spacing, collapsed);
			}
			if (drawBottom)
			{
				DrawBottomSide(context, bounds, layout.Bottom, layout.MaxWidths, spacing, collapsed);
			}
			DrawRightSide(context, bounds, layout.Right, layout.MaxWidths, spacing, collapsed);
			DrawLeftSide(context, bounds, layout.Left, layout.MaxWidths, spacing, collapsed);
		}

		/// <summary>
		/// Draws the top border from index 0 of the spacing arrays; a zero width draws nothing.
		/// </summary>
		private void DrawTopSide(GraphicsRenderContext context, RectangleF bounds, TableCell2.SpanUsage usage, TableCell2.CornerOffsets maxWidths, TableCell2.EdgeInsets spacing, bool collapsed)
		{
			// In the extended mode a side is drawn only when it wins against the facing border of
			// the neighbour.
			if (collapsed)
			{
				if (!usage.UseTarget)
				{
					return;
				}
			}

			var start = bounds.Location;
			var end = new PointF(bounds.Right, bounds.Y);
			var color = Spacing.borderColors[0];
			var style = Spacing.borderStyles[0];
			float width = Spacing.borderWidths[0];
			if (width == 0f)
			{
				return;
			}

			if (collapsed)
			{
				// Lifts the line by max(gap, w/2) + w/2: a gap of 30 with width 15 moves it up
				// 37.5.
				start.Y -= Math.Max(spacing.Top, width / 2f) + width / 2;
				end.Y = start.Y;

				// With corner width c, a winning start runs on by max(gap, c/2) + c/2, otherwise
				// by max(gap, c/2) - c/2. Example: gap 30, c 20 gives 40 or 20.
				if (usage.UseBefore)
				{
					start.X -= (Math.Max(spacing.Left, maxWidths.LeftTop / 2f) + maxWidths.LeftTop / 2f);
				}
				else
				{
					start.X -= (Math.Max(spacing.Left, maxWidths.LeftTop / 2f) - maxWidths.LeftTop / 2f);
				}
				if (usage.UseAfter)
				{
					end.X += (Math.Max(spacing.Right, maxWidths.RightTop / 2f) + maxWidths.RightTop / 2f);
				}
				else
				{
					end.X += (Math.Max(spacing.Right, maxWidths.RightTop / 2f) - maxWidths.RightTop / 2f);
				}

				// In this mode Inset is drawn as Ridge and Outset as Groove.
				if (style == BorderStyle.Inset)
				{
					style = BorderStyle.Ridge;
				}
				else if (style == BorderStyle.Outset)
				{
					style = BorderStyle.Groove;
				}
			}

			BorderPainter.DrawTopBorder(start, end, width, color, style, context.Canvas, false);
		}

		/// <summary>
		/// Right side, index 1: moved right of the cell and sized at its ends by the TopRight and
		/// BottomRight corner widths, following the same rules as the top side.
		/// </summary>
		private void DrawRightSide(GraphicsRenderContext context, RectangleF bounds, TableCell2.SpanUsage usage, TableCell2.CornerOffsets maxWidths, TableCell2.EdgeInsets spacing, bool collapsed)
		{
			if (collapsed)
			{
				if (!usage.UseTarget)
				{
					return;
				}
			}

			var start = new PointF(bounds.Right, bounds.Y);
			var end = new PointF(bounds.Right, bounds.Bottom);
			var color = Spacing.borderColors[1];
			var style = Spacing.borderStyles[1];
			float width = Spacing.borderWidths[1];
			if (width == 0f)
			{
				return;
			}

			if (collapsed)
			{
				start.X += Math.Max(spacing.Right, width / 2f) + width / 2;
				end.X = start.X;

				if (usage.UseBefore)
				{
					start.Y -= (Math.Max(spacing.Top, maxWidths.TopRight / 2f) + maxWidths.TopRight / 2f);
				}
				else
				{
					start.Y -= (Math.Max(spacing.Top, maxWidths.TopRight / 2f) - maxWidths.TopRight / 2f);
				}
				if (usage.UseAfter)
				{
					end.Y += (Math.Max(spacing.Bottom, maxWidths.BottomRight / 2f) + maxWidths.BottomRight / 2f);
				}
				else
				{
					end.Y += (Math.Max(spacing.Bottom, maxWidths.BottomRight / 2f) - maxWidths.BottomRight / 2f);
				}

				if (style == BorderStyle.Inset)
				{
					style = BorderStyle.Ridge;
				}
				else if (style == BorderStyle.Outset)
				{
					style = BorderStyle.Groove;
				}
			}

			BorderPainter.DrawBottomBorder(start, end, width, color, style, context.Canvas, false);
		}

		/// <summary>
		/// Bottom side, index 2: moved below the cell, with its ends set by the LeftBottom and
		/// RightBottom corner widths.
		/// </summary>
		private void DrawBottomSide(GraphicsRenderContext context, RectangleF bounds, TableCell2.SpanUsage usage, TableCell2.CornerOffsets maxWidths, TableCell2.EdgeInsets spacing, bool collapsed)
		{
			if (collapsed)
			{
				if (!usage.UseTarget)
				{
					return;
				}
			}

			var start = new PointF(bounds.X, bounds.Bottom);
			var end = new PointF(bounds.Right, bounds.Bottom);
			var color = Spacing.borderColors[2];
			var style = Spacing.borderStyles[2];
			float width = Spacing.borderWidths[2];
			if (width == 0f)
			{
				return;
			}

			if (collapsed)
			{
				start.Y += Math.Max(spacing.Bottom, width / 2f) + width / 2;
				end.Y = start.Y;

				if (usage.UseBefore)
				{
					start.X -= (Math.Max(spacing.Left, maxWidths.LeftBottom / 2f) + maxWidths.LeftBottom / 2f);
				}
				else
				{
					start.X -= (Math.Max(spacing.Left, maxWidths.LeftBottom / 2f) - maxWidths.LeftBottom / 2f);
				}
				if (usage.UseAfter)
				{
					end.X += (Math.Max(spacing.Right, maxWidths.RightBottom / 2f) + maxWidths.RightBottom / 2f);
				}
				else
				{
					end.X += (Math.Max(spacing.Right, maxWidths.RightBottom / 2f) - maxWidths.RightBottom / 2f);
				}

				if (style == BorderStyle.Inset)
				{
					style = BorderStyle.Ridge;
				}
				else if (style == BorderStyle.Outset)
				{
					style = BorderStyle.Groove;
				}
			}

			BorderPainter.DrawRightBorder(start, end, width, color, style, context.Canvas, false);
		}

		/// <summary>
		/// Left side, index 3: moved left of the cell, with its ends set by the TopLeft and
		/// BottomLeft corner widths.
		/// </summary>
		private void DrawLeftSide(GraphicsRenderContext context, RectangleF bounds, TableCell2.SpanUsage usage, TableCell2.CornerOffsets maxWidths, TableCell2.EdgeInsets spacing, bool collapsed)
		{
			if (collapsed)
			{
				if (!usage.UseTarget)
				{
					return;
				}
			}

			var start = bounds.Location;
			var end = new PointF(bounds.X, bounds.Bottom);
			var color = Spacing.borderColors[3];
			var style = Spacing.borderStyles[3];
			float width = Spacing.borderWidths[3];
			if (width == 0f)
			{
				return;
			}

			if (collapsed)
			{
				start.X -= Math.Max(spacing.Left, width / 2f) + width / 2;
				end.X = start.X;

				if (usage.UseBefore)
				{
					start.Y -= (Math.Max(spacing.Top, maxWidths.TopLeft / 2f) + maxWidths.TopLeft / 2f);
				}
				else
				{
					start.Y -= (Math.Max(spacing.Top, maxWidths.TopLeft / 2f) - maxWidths.TopLeft / 2f);
				}
				if (usage.UseAfter)
				{
					end.Y += (Math.Max(spacing.Bottom, maxWidths.BottomLeft / 2f) + maxWidths.BottomLeft / 2f);
				}
				else
				{
					end.Y += (Math.Max(spacing.Bottom, maxWidths.BottomLeft / 2f) - maxWidths.BottomLeft / 2f);
				}

				if (style == BorderStyle.Inset)
				{
					style = BorderStyle.Ridge;
				}
				else if (style == BorderStyle.Outset)
				{
					style = BorderStyle.Groove;
				}
			}

			BorderPainter.DrawLeftBorder(start, end, width, color, style, context.Canvas, false);
		}

		/// <summary>
		/// Finds the cell covering a grid position: within the row, it takes the nearest cell
		/// starting at or before the column, then checks the span. Example: a cell at column 1 with
		/// colspan 2 covers columns 1 and 2, so column 3 is rejected because 1 + 2 &lt;= 3.
		/// </summary>
		private static bool TryGetCell(TableBox table, int column, int row, out TableCell2 cell)
		{
			cell = null;
			if (row < 0 || column < 0 || column >= table.Columns.Count)
			{
				return false;
			}

			var rowBox = TableBox.GetRowAt(table, row);
			if (rowBox == null)
			{
				return false;
			}

			// Scans leftwards from the column until some cell is found or column 0 is passed.
			for (int index = column; cell == null && index >= 0; index--)
			{
				cell = rowBox.FindChildByIndex(index);
			}

			if (cell != null)
			{
				if (cell.ColumnIndex + cell.ColumnSpan <= column)
				{
					cell = null;
				}
			}

			// When no cell starts in this row at or before the column, the search moves up to the
			// previous row, whose own search goes on upwards. This finds a cell from an earlier row
			// whose rowspan covers this position. It stops at row 0 and then returns false.
			if (cell == null && row > 0)
			{
				row--;
				TryGetCell(table, column, row, out cell);
			}

			return cell != null;
		}
		
		
		/// <summary>
		/// Resolved border segments of the four sides of the cell found at one grid position.
		/// </summary>
		private struct CellBorderSides
		{
			public BorderSegment Top { readonly get; set; }
			public BorderSegment Right { readonly get; set; }
			public BorderSegment Bottom { readonly get; set; }
			public BorderSegment Left { readonly get; set; }
		}

		/// <summary>
		/// Gap sizes per side, taken from the table's columns and rows.
		/// </summary>
		private struct EdgeInsets
		{
			public float Top { readonly get; set; }
			public float Right { readonly get; set; }
			public float Bottom { readonly get; set; }
			public float Left { readonly get; set; }
		}

		/// <summary>
		/// Widest border meeting at each corner, named by side first and corner second, so TopLeft
		/// is the left end of the top side.
		/// </summary>
		private struct CornerOffsets
		{
			public float TopLeft { readonly get; set; }
			public float TopRight { readonly get; set; }
			public float RightTop { readonly get; set; }
			public float RightBottom { readonly get; set; }
			public float BottomLeft { readonly get; set; }
			public float BottomRight { readonly get; set; }
			public float LeftTop { readonly get; set; }
			public float LeftBottom { readonly get; set; }
		}

		/// <summary>
		/// For one side: Before and After tell whether this border wins at its start and end
		/// corners and so runs fully through them; Target tells whether it wins against the
		/// neighbour's facing border and is drawn at all.
		/// </summary>
		private struct SpanUsage
		{
			public readonly bool UseBefore { get; }
			public readonly bool UseTarget { get; }
			public readonly bool UseAfter { get; }

			public SpanUsage(bool useSecondBorderBefore, bool useSecondBorderTarget, bool useSecondBorderAfter)
			{
				UseBefore = useSecondBorderBefore;
				UseTarget = useSecondBorderTarget;
				UseAfter = useSecondBorderAfter;
			}
		}

		/// <summary>
		/// Per-side winning flags and corner widths for one cell, built by FromCell.
		/// </summary>
		private class CellSpanLayout
		{
			#region member variables

			private TableCell2.SpanUsage top;
			private TableCell2.SpanUsage right;
			private TableCell2.SpanUsage bottom;
			private TableCell2.SpanUsage left;
			private TableCell2.CornerOffsets maxWidths;

			#endregion member variables

			#region properties

			public TableCell2.SpanUsage Top
			{
				get => top;
				set => top = value;
			}

			public TableCell2.SpanUsage Right
			{
				get => right;
				set => right = value;
			}

			public TableCell2.SpanUsage Bottom
			{
				get => bottom;
				set => bottom = value;
			}

			public TableCell2.SpanUsage Left
			{
				get => left;
				set => left = value;
			}

			public TableCell2.CornerOffsets MaxWidths
			{
				get => maxWidths;
				set => maxWidths = value;
			}

			#endregion properties

			#region public methods

			/// <summary>
			/// Neighbours are looked up at ±1 from the cell's starting column and row, so for
			/// spanned cells only the positions next to the first grid slot are used. Positions
			/// outside the table give null and are ignored.
			/// </summary>
			public static TableCell2.CellSpanLayout FromCell(TableCell2 cell)
			{
				// Returns null when the cell has no valid column, which DrawBorders treats as
				// nothing to draw.
				if (cell.ColumnIndex < 0 || cell.ColumnIndex >= cell.ParentTable.Columns.Count)
				{
					return null;
				}

				CellBorderSides? current = GetBorders(cell.ParentTable, cell.ColumnIndex, cell.RowIndex);
				CellBorderSides? above = GetBorders(cell.ParentTable, cell.ColumnIndex, cell.RowIndex - 1);
				CellBorderSides? aboveLeft = GetBorders(cell.ParentTable, cell.ColumnIndex - 1, cell.RowIndex - 1);
				CellBorderSides? aboveRight = GetBorders(cell.ParentTable, cell.ColumnIndex + 1, cell.RowIndex - 1);
				CellBorderSides? right = GetBorders(cell.ParentTable, cell.ColumnIndex + 1, cell.RowIndex);
				CellBorderSides? below = GetBorders(cell.ParentTable, cell.ColumnIndex, cell.RowIndex + 1);
				CellBorderSides? belowLeft = GetBorders(cell.ParentTable, cell.ColumnIndex - 1, cell.RowIndex + 1);
				CellBorderSides? belowRight = GetBorders(cell.ParentTable, cell.ColumnIndex + 1, cell.RowIndex + 1);
				CellBorderSides? left = GetBorders(cell.ParentTable, cell.ColumnIndex - 1, cell.RowIndex);

				// Determine how to draw the top border.
				CellSpanLayout layout = new TableCell2.CellSpanLayout();
				BorderSegment? thisBoxTopNullable = current == null ? null : (BorderSegment?)current.Value.Top;
				BorderSegment?[] topBordersToUse = new BorderSegment?[]
				{
					current == null ? null : (BorderSegment?)current.Value.Left,
					above == null ? null : (BorderSegment?)above.Value.Left,
					above == null ? null : (BorderSegment?)above.Value.Bottom,
					left == null ? null : (BorderSegment?)left.Value.Top,
					left == null ? null : (BorderSegment?)left.Value.Right,
					aboveLeft == null ? null : (BorderSegment?)aboveLeft.Value.Right,
					aboveLeft == null ? null : (BorderSegment?)aboveLeft.Value.Bottom
				};

				// The top wins at its left corner only if it is not narrower than any of the seven
				// other borders meeting there; Hidden ones are ignored.
				bool isThisBorderFirst = IsWinningBorder(thisBoxTopNullable, true, topBordersToUse);

				var firstBoxTopTarget = current == null ? null : (BorderSegment?)current.Value.Top;
				// Against the above cell's bottom, Hidden styles are not skipped, and an equal
				// border still counts as a win for this cell.
				bool useSecondBorderTarget = IsWinningBorder(firstBoxTopTarget, false, above == null ? null : (BorderSegment?)above.Value.Bottom);

				var firstBoxTopAfter = current == null ? null : (BorderSegment?)current.Value.Top;
				// Same test at the right corner, using the seven borders that meet there.
				bool useSecondBorderAfter = IsWinningBorder(firstBoxTopAfter, true, new BorderSegment?[]
				{
					current == null ? null : (BorderSegment?)current.Value.Right,
					above == null ? null : (BorderSegment?)above.Value.Right,
					above == null ? null : (BorderSegment?)above.Value.Bottom,
					right == null ? null : (BorderSegment?)right.Value.Top,
					right == null ? null : (BorderSegment?)right.Value.Left,
					aboveRight == null ? null : (BorderSegment?)aboveRight.Value.Left,
					aboveRight == null ? null : (BorderSegment?)aboveRight.Value.Bottom
				});

				layout.Top = new TableCell2.SpanUsage(
					useSecondBorderBefore: isThisBorderFirst,
					useSecondBorderTarget: useSecondBorderTarget,
					useSecondBorderAfter: useSecondBorderAfter
				);
				// This and the later layoutX locals all point at the same object, so every side
				// writes into one layout.
				TableCell2.CellSpanLayout layoutRight = layout;


				// Determine how to draw the right border.
				BorderSegment? thisBoxRightNullable = current == null ? null : (BorderSegment?)current.Value.Right;
				BorderSegment?[] rightBordersToUse = new BorderSegment?[]
				{
					current == null ? null : (BorderSegment?)current.Value.Top,
					right == null ? null : (BorderSegment?)right.Value.Top,
					right == null ? null : (BorderSegment?)right.Value.Left,
					above == null ? null : (BorderSegment?)above.Value.Right,
					above == null ? null : (BorderSegment?)above.Value.Bottom,
					aboveRight == null ? null : (BorderSegment?)aboveRight.Value.Left,
					aboveRight == null ? null : (BorderSegment?)aboveRight.Value.Bottom
				};

				isThisBorderFirst = IsWinningBorder(thisBoxRightNullable, true, rightBordersToUse);
				var thisBoxRightTarget = current == null ? null : (BorderSegment?)current.Value.Right;
				// The right side is drawn only when it wins against the left border of the cell on
				// the right.
				bool useSecondBorderTarget2 = IsWinningBorder(thisBoxRightTarget, false, right == null ? null : (BorderSegment?)right.Value.Left);
				var thisBoxRightAfter = current == null ? null : (BorderSegment?)current.Value.Right;
				bool useSecondBorderAfter2 = IsWinningBorder(thisBoxRightAfter, true, new BorderSegment?[]
				{
					current == null ? null : (BorderSegment?)current.Value.Bottom,
					right == null ? null : (BorderSegment?)right.Value.Bottom,
					right == null ? null : (BorderSegment?)right.Value.Left,
					below == null ? null : (BorderSegment?)below.Value.Top,
					below == null ? null : (BorderSegment?)below.Value.Right,
					belowRight == null ? null : (BorderSegment?)belowRight.Value.Left,
					belowRight == null ? null : (BorderSegment?)belowRight.Value.Top
				});

				layoutRight.Right = new TableCell2.SpanUsage(
					useSecondBorderBefore: isThisBorderFirst,
					useSecondBorderTarget: useSecondBorderTarget2,
					useSecondBorderAfter: useSecondBorderAfter2
				);

				TableCell2.CellSpanLayout layoutBottom = layout;

				// Determine how to draw the bottom border.
				BorderSegment? thisBoxBottomNullable = current == null ? null : (BorderSegment?)current.Value.Bottom;
				BorderSegment?[] bottomBordersToUse = new BorderSegment?[]
				{
					current == null ? null : (BorderSegment?)current.Value.Left,
					below == null ? null : (BorderSegment?)below.Value.Left,
					below == null ? null : (BorderSegment?)below.Value.Top,
					left == null ? null : (BorderSegment?)left.Value.Bottom,
					left == null ? null : (BorderSegment?)left.Value.Right,
					belowLeft == null ? null : (BorderSegment?)belowLeft.Value.Right,
					belowLeft == null ? null : (BorderSegment?)belowLeft.Value.Top
				};
				isThisBorderFirst = IsWinningBorder(thisBoxBottomNullable, true, bottomBordersToUse);
				var thisBoxBottomTarget = current == null ? null : (BorderSegment?)current.Value.Bottom;
				// The bottom side competes with the top border of the cell below.
				bool useSecondBorderTarget3 = IsWinningBorder(thisBoxBottomTarget, false, below == null ? null : (BorderSegment?)below.Value.Top);
				var thisBoxBottomAfter = current == null ? null : (BorderSegment?)current.Value.Bottom;
				bool useSecondBorderAfter3 = IsWinningBorder(thisBoxBottomAfter, true, new BorderSegment?[]
				{
					current == null ? null : (BorderSegment?)current.Value.Right,
					below == null ? null : (BorderSegment?)below.Value.Right,
					below == null ? null : (BorderSegment?)below.Value.Top,
					right == null ? null : (BorderSegment?)right.Value.Bottom,
					right == null ? null : (BorderSegment?)right.Value.Left,
					belowRight == null ? null : (BorderSegment?)belowRight.Value.Left,
					belowRight == null ? null : (BorderSegment?)belowRight.Value.Top
				});

				layoutBottom.Bottom = new TableCell2.SpanUsage(
					useSecondBorderBefore: isThisBorderFirst,
					useSecondBorderTarget: useSecondBorderTarget3,
					useSecondBorderAfter: useSecondBorderAfter3
				);
				TableCell2.CellSpanLayout layoutLeft = layout;

				// Determine how to draw the left border.
				BorderSegment? thisBoxLeftNullable = current == null ? null : (BorderSegment?)current.Value.Left;
				BorderSegment?[] leftBordersToUse = new BorderSegment?[]
				{
					current == null ? null : (BorderSegment?)current.Value.Top,
					left == null ? null : (BorderSegment?)left.Value.Top,
					left == null ? null : (BorderSegment?)left.Value.Right,
					above == null ? null : (BorderSegment?)above.Value.Left,
					above == null ? null : (BorderSegment?)above.Value.Bottom,
					aboveLeft == null ? null : (BorderSegment?)aboveLeft.Value.Right,
					aboveLeft == null ? null : (BorderSegment?)aboveLeft.Value.Bottom
				};

				isThisBorderFirst = IsWinningBorder(thisBoxLeftNullable, true, leftBordersToUse);
				var thisBoxLeftTarget = current == null ? null : (BorderSegment?)current.Value.Left;

				// The left side competes with the right border of the cell on the left.
				bool useSecondBorderTarget4 = IsWinningBorder(thisBoxLeftTarget, false, left == null ? null : (BorderSegment?)left.Value.Right);

				var thisBoxLeftAfter = current == null ? null : (BorderSegment?)current.Value.Left;
				bool useSecondBorderAfter4 = IsWinningBorder(thisBoxLeftAfter, true, new BorderSegment?[]
				{
					current == null ? null : (BorderSegment?)current.Value.Bottom,
					below == null ? null : (BorderSegment?)below.Value.Left,
					below == null ? null : (BorderSegment?)below.Value.Top,
					left == null ? null : (BorderSegment?)left.Value.Bottom,
					left == null ? null : (BorderSegment?)left.Value.Right,
					belowLeft == null ? null : (BorderSegment?)belowLeft.Value.Right,
					belowLeft == null ? null : (BorderSegment?)belowLeft.Value.Top
				});

				layoutLeft.Left = new TableCell2.SpanUsage(
					useSecondBorderBefore: isThisBorderFirst,
					useSecondBorderTarget: useSecondBorderTarget4,
					useSecondBorderAfter: useSecondBorderAfter4
				);
				TableCell2.CellSpanLayout layoutWidths = layout;

				#region border width logic
				// Determine the maximum widths
				TableCell2.CornerOffsets widths;
				// Each corner takes the widest of the four borders meeting there, with missing
				// neighbours skipped and the floor at 0.
				widths = new CornerOffsets()
				{
					TopLeft = GetMaxWidth(
						current == null ? null : (float?)(current.Value.Top.BorderWidth),
						above == null ? null : (float?)(above.Value.Bottom.BorderWidth),
						left == null ? null : (float?)(left.Value.Top.BorderWidth),
						aboveLeft == null ? null : (float?)(aboveLeft.Value.Bottom.BorderWidth)
					),
					TopRight = GetMaxWidth(
						current == null ? null : (float?)(current.Value.Top.BorderWidth),
						above == null ? null : (float?)(above.Value.Bottom.BorderWidth),
						right == null ? null : (float?)(right.Value.Top.BorderWidth),
						aboveRight == null ? null : (float?)(aboveRight.Value.Bottom.BorderWidth)
					),
					RightTop = GetMaxWidth(
						current == null ? null : (float?)(current.Value.Right.BorderWidth),
						right == null ? null : (float?)(right.Value.Left.BorderWidth),
						above == null ? null : (float?)(above.Value.Right.BorderWidth),
						aboveRight == null ? null : (float?)(aboveRight.Value.Left.BorderWidth)
					),
					RightBottom = GetMaxWidth(
						current == null ? null : (float?)(current.Value.Right.BorderWidth),
						right == null ? null : (float?)(right.Value.Left.BorderWidth),
						below == null ? null : (float?)(below.Value.Right.BorderWidth),
						belowRight == null ? null : (float?)(belowRight.Value.Left.BorderWidth)
					),
					BottomLeft = GetMaxWidth(
						current == null ? null : (float?)(current.Value.Bottom.BorderWidth),
						below == null ? null : (float?)(below.Value.Top.BorderWidth),
						left == null ? null : (float?)(left.Value.Bottom.BorderWidth),
						belowLeft == null ? null : (float?)(belowLeft.Value.Top.BorderWidth)
					),
					BottomRight = GetMaxWidth(
						current == null ? null : (float?)(current.Value.Bottom.BorderWidth),
						below == null ? null : (float?)(below.Value.Top.BorderWidth),
						right == null ? null : (float?)(right.Value.Bottom.BorderWidth),
						belowRight == null ? null : (float?)(belowRight.Value.Top.BorderWidth)
					),
					LeftTop = GetMaxWidth(
						current == null ? null : (float?)(current.Value.Left.BorderWidth),
						left == null ? null : (float?)(left.Value.Right.BorderWidth),
						above == null ? null : (float?)(above.Value.Left.BorderWidth),
						aboveLeft == null ? null : (float?)(aboveLeft.Value.Right.BorderWidth)
					),
					LeftBottom = GetMaxWidth(
						current == null ? null : (float?)current.Value.Left.BorderWidth,
						left == null ? null : (float?)(left.Value.Right.BorderWidth),
						below == null ? null : (float?)(below.Value.Left.BorderWidth),
						belowLeft == null ? null : (float?)(belowLeft.Value.Right.BorderWidth)
					)
				};
				#endregion

				// Stored last; DrawXxxSide reads these for the amount its line runs past each
				// corner.
				layoutWidths.MaxWidths = widths;

				return layout;
			}

			#endregion public methods

			#region private methods

			/// <summary>
			/// Null when no cell covers the position.
			/// </summary>
			private static CellBorderSides? GetBorders(TableBox table, int column, int row)
			{
				TableCell2 cell;
				if (!TryGetCell(table, column, row, out cell))
				{
					return null;
				}

				CellBorderSides borders = new CellBorderSides()
				{
					Top = new BorderSegment(cell.Spacing, BoxSide.Top),
					Right = new BorderSegment(cell.Spacing, BoxSide.Right),
					Bottom = new BorderSegment(cell.Spacing, BoxSide.Bottom),
					Left = new BorderSegment(cell.Spacing, BoxSide.Left)
				};

				if (cell.RowSpan > 1 && cell.RowIndex != row)
				{
					// Always want top border to be none if the TD spans vertically
					borders.Top = new BorderSegment(0, BorderStyle.None, Color.Transparent);
				}
				// Positions right of a column-spanning cell's origin report no left border, so
				// edges inside the span don't compete.
				if (cell.ColumnSpan > 1 && cell.ColumnIndex != column)
				{
					borders.Left = new BorderSegment(0, BorderStyle.None, Color.Transparent);
				}

				return borders;
			}

			/// <summary>
			/// Example: (15, null, 30, 10) gives 30; all null gives 0.
			/// </summary>
			private static float GetMaxWidth(params float?[] widths)
			{
				float max = 0;

				foreach (var width in widths)
				{
					var candidate = (float?)width;
					var currentMax = max;
					// A null candidate compares false with any number, so nulls are skipped.
					if ((candidate > currentMax) && candidate.HasValue)
					{
						max = (float)width;
					}
				}

				return max;
			}

			/// <summary>
			/// Returns whether the border is not narrower than any of the other borders.
			/// </summary>
			private static bool IsWinningBorder(BorderSegment? border, bool skipHidden, params BorderSegment?[] others)
			{
				// A null candidate loses at once, and so does a Hidden one when skipHidden is set.
				// Example: a candidate at 15 against others at 15 and 30 loses because of the 30.
				var candidate = border;

				if (candidate == null || (skipHidden && candidate?.LineStyle == BorderStyle.Hidden))
				{
					return false;
				}

				// Null neighbours, and Hidden ones when skipHidden is set, take no part in the
				// comparison.
				foreach (var other in others)
				{
					if (other == null || (skipHidden && other?.LineStyle == BorderStyle.Hidden))
					{
						continue;
					}
					// Check if the new one is less than the old one
					var first = candidate;
					var second = other;
					// Only a strictly greater neighbour defeats the candidate, so ties count as
					// wins.
					if (first != null && second != null && first < second)
					{
						return false;
					}
				}

				return true;
			}

			#endregion private methods
		}
		
		/// <summary>
		/// Same as ApplySpacing without borders but with no empty check, so the padding array must
		/// already exist.
		/// </summary>
		internal void ApplyBaseSpacing()
		{
			SizeF borderAndPadding = SizeF.Empty;
			borderAndPadding.Width += Spacing.paddings[(int) BoxSide.Left];
			borderAndPadding.Height += Spacing.paddings[(int) BoxSide.Top];

			SizeF borderAndPadding2 = SizeF.Empty;
			borderAndPadding2.Width += Spacing.paddings[(int) BoxSide.Right];
			borderAndPadding2.Height += Spacing.paddings[(int) BoxSide.Bottom];

			LineLayout.SetPadding(borderAndPadding, borderAndPadding2);
		}

		/// <summary>
		/// MaxSize minus the spacing totals on both axes; in separate-border mode the border widths
		/// are taken back out of those totals, so borders do not shrink the child area.
		/// </summary>
		public override SizeF ChildSize
		{
			get
			{
				var sizef = MaxSize;
				var containerPaddingTopLeft = HtmlBox.SumTopLeftSpacing(this.Spacing);
				var containerPaddingBottomRight = HtmlBox.SumBottomRightSpacing(this.Spacing);

				if (!Spacing.IsEmpty && ParentTable != null)
				{
					if (!ParentTable.BorderSpacing.IsCollapsed)
					{
						containerPaddingTopLeft.Height -= Spacing.borderWidths[(int) BoxSide.Top];
						containerPaddingTopLeft.Width -= Spacing.borderWidths[(int) BoxSide.Left];

						containerPaddingBottomRight.Height -= Spacing.borderWidths[(int) BoxSide.Bottom];
						containerPaddingBottomRight.Width -= Spacing.borderWidths[(int) BoxSide.Right];
					}
				}

				sizef.Height -= containerPaddingTopLeft.Height + containerPaddingBottomRight.Height;
				sizef.Width -= containerPaddingTopLeft.Width + containerPaddingBottomRight.Width;
				return sizef;
			}
		}

		/// <summary>
		/// Walks up the Parent chain to the nearest TableBox on every read; null when there is
		/// none.
		/// </summary>
		internal TableBox ParentTable
		{
			get
			{
				var currItem = Parent;
				while (currItem != null && !(currItem is TableBox))
				{
					currItem = currItem.Parent;
				}
				if (currItem == null)
				{
					return null;
				}
				return currItem as TableBox;
			}
		}

		internal int ColumnSpan => colSpan;

		internal int ColumnIndex
		{
			get => columnIndex;
			set => columnIndex = value;
		}

		internal int RowIndex
		{
			get => rowIndex;
			set => rowIndex = value;
		}

		internal int RowSpan => rowSpan;

		#region vertical alignment

		/// <summary>
		/// Moves the line boxes down inside the cell's final height; floats and positioned boxes
		/// are not moved.
		/// </summary>
		internal void AlignVertically(float baseline)
		{

			// Content height with no width or height limit; the slack is the cell height minus
			// this.
			SizeF sizeMin = LineLayout.CalcSize(-1, -1);
			// Nothing moves unless the cell is taller than its content.
			float num = Size.Height - sizeMin.Height;
			if (num > 0)
			{
				switch (VerticalAlign)
				{
					// Baseline moves every box by the row baseline minus the first line's
					// baseline: 200 and 150 move them down 50. This shift can be negative.
					case VerticalAlignment.Baseline:
					default:
						float maxBaseline = 0;
						if (Lines.Count > 0)
						{
							maxBaseline = Lines[0].Baseline;
						}

						num = baseline - maxBaseline;
						foreach (LineBox line in Lines)
						{
							foreach (LayoutBox2 box in line.Boxes)
							{
								// Offsets are truncated to whole units, so 150.7 moves a box by
								// 150.
								box.Location = new PointF(box.Location.X, box.Location.Y + (int) num);
							}
						}
						break;
					// Top alignment keeps the layout positions.
					case VerticalAlignment.Top:

						break;
					case VerticalAlignment.Middle:
						// Middle uses half the slack: 900 tall with 600 of content moves boxes
						// down 150.
						num /= 2;

						foreach (LineBox line in Lines)
						{
							foreach (LayoutBox2 box in line.Boxes)
							{
								box.Location = new PointF(box.Location.X, box.Location.Y + (int)num);
							}
						}
						break;
					// Bottom moves boxes down by the whole slack.
					case VerticalAlignment.Bottom:
						foreach (LineBox line in Lines)
						{
							foreach (LayoutBox2 box in line.Boxes)
							{
								box.Location = new PointF(box.Location.X, box.Location.Y + (int) num);
							}
						}
						break;
				}
			}
		}

		internal VerticalAlignment VerticalAlign => verticalAlignment;

		#endregion
	}
}
