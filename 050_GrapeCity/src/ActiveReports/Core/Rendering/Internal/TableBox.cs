/*
 * Lays out and paints a CSS table. The constructor reads the computed style, spacing and
 * page-break settings. The first read of Children sorts the element's generated boxes into
 * caption, rows, row groups and column boxes, wraps loose boxes into anonymous rows and pads the
 * column list to the widest row. MeasureContent runs the fixed or automatic table algorithm in
 * LayoutEngine, then stacks the caption, the rows and an optional bottom caption, and stretches
 * the column boxes over the row area. The border resolvers compare cell, column, row and table
 * borders, then feed half widths back into column gaps, row spacing and collapsedBorderWidths,
 * which the inset methods read. Draw clips to the slice of the table on the current page, paints
 * the background, children and separate borders, and walks the layout status tree alongside
 * SortedChildren.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rdl.Tools;
using glfe = GrapeCity.ActiveReports.Rendering.Tools.FloatExtensions;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	// Represents a box for building tables
	internal class TableBox : ContainerBox, ILayoutBox, IPageBreakSettings
	{
		/// <summary>
		/// Margins, paddings and border widths of the table itself; the inset methods return empty
		/// sizes when it reports no border colours.
		/// </summary>
		private BoxStyle boxStyle;
		private TableSpacing spacing;
		/// <summary>
		/// The first InlineLayout met while building children (or a later one met inside a
		/// loose-box run); it is placed above or below the rows according to caption-side and is
		/// drawn after them.
		/// </summary>
		private InlineLayout caption;
		/// <summary>
		/// Per-side half widths of the collapsed outer border, indexed by BoxSide. They stay zero
		/// unless UpdateCollapsedBorder runs in the collapsed model, and the inset methods use them
		/// in place of padding plus border.
		/// </summary>
		private float[] collapsedBorderWidths;
		/// <summary>
		/// Rows, row groups, sections and paragraphs in layout order; null until BuildChildren
		/// runs, which happens only once.
		/// </summary>
		private IList<LayoutBox2> children;
		private IList<LayoutBox2> columns;
		private SizeF size;
		private PageBreak pageBreakBefore;
		private PageBreak pageBreakAfter;
		/// <summary>
		/// Caption plus children in sorted order; built on first use and never rebuilt.
		/// </summary>
		private List<LayoutBox2> sortedChildren;
		/// <summary>
		/// Cached absolute offset; Empty marks it as not yet computed.
		/// </summary>
		private PointF currentOffset = PointF.Empty;
		private int orphanMinimum = 2;
		private int widowMinimum = 2;
		/// <summary>
		/// Kept when page-break-inside is neither auto nor avoid.
		/// </summary>
		private PageBreak pageBreakInside = PageBreak.Avoid;

		#region Constructors

		/// <summary>
		/// The computed style is read once and shared by the background, box style, spacing and
		/// page-break setup; the collapsed border widths start at zero on all four sides.
		/// </summary>
		public TableBox(ElementNode element, ILayoutBox container, BoxType type, RenderContext context)
			: base(ContentNode.Create(element), container, type, context)
		{
			ICssStyleDeclaration computedStyle = ComputedStyle();
			ApplyBackgroundImage(computedStyle);
			boxStyle = new BoxStyle(computedStyle, this);

			spacing = new TableSpacing(computedStyle);
			collapsedBorderWidths = new float[4] { 0, 0, 0, 0 };

			ReadPageBreakSettings(computedStyle);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the size available to this box's content.
		/// </summary>
		public SizeF ChildSize
		{
			// Subtracts both corner insets from MaxSize, so the height is the container's
			// available height less the top and bottom insets.
			get
			{
				SizeF childSize = this.MaxSize;

				SizeF paddingAndBorder = GetTopLeftInsets();
				SizeF margin = GetBottomRightInsets();

				childSize.Height -= paddingAndBorder.Height + margin.Height;
				childSize.Width -= paddingAndBorder.Width + margin.Width;

				return childSize;
			}
		}

		/// <summary>
		/// Returns maximal size of this box (in twips)
		/// </summary>
		public SizeF MaxSize => CalculateMaxSize();

		#region Children

		/// <summary>
		/// Starts from the container's available child size, replaces the width with a positive CSS
		/// width, then removes this table's horizontal insets; the height passes through from the
		/// container unchanged.
		/// </summary>
		private SizeF CalculateMaxSize()
		{
			SizeF result = SizeF.Empty;

			// if we have a container (and we should definitely have it, unless this is the root box)
			ILayoutBox container = Container;
			if (container != null)
			{
				// we should not count internal and external margins/borders/paddings,
				// so we take our content size from the available inline size of the container.
				result = container.ChildSize;
			}

			// Without an element there is no style to consult, so the container size is returned
			// without removing any insets.
			if (Content?.Element == null)
				return result;      // if we don't have content, we just use parent size, because there is nothing to layout

			// check if we have special width setup in our CSS
			ICssValueBase width = ComputedStyle().GetPropertyCssValue("width");
			if (width != null)
			{
				// A percentage is taken from the container's child width, so 50 on a width of 8000
				// gives 4000; any other length is converted from points to twips, so 72pt gives
				// 1440.
				if (width is CssLength2 primitive) // and it's not "auto"
				{
					float propSize;
					// if the width is set in proportions (percentages) to it's container, then we calculate it as such
					if (primitive.PrimitiveType == CssPrimitiveType.Percentage)
					{
						propSize = (float)(this.Container.ChildSize.Width * ((CssPrimitiveValue)width).GetFloatValue(CssPrimitiveType.Percentage));
						propSize /= 100f;
					}
					else // otherwise we can use it directly
						propSize = glfe.FromPointsToTwips((float)primitive.GetFloatValue(CssPrimitiveType.Pt));

					// if we have something more than null, we do use this value as our size
					if (propSize > 0)
						result.Width = propSize;
				}
			}

			// here we must (!) reduce our size by size of internal margins/borders/paddings, otherwise we'll have expanded table cells
			result.Width -= GetTopLeftInsets().Width;
			result.Width -= GetBottomRightInsets().Width;

			return result;
		}

		public ILayoutBox Parent => Container;

		/// <summary>
		/// Building is lazy: the first read of Children or HasChildren triggers BuildChildren.
		/// </summary>
		public override IList<LayoutBox2> Children
		{
			get
			{
				BuildChildren();
				return children;
			}
		}

		public override bool HasChildren => Children.Count > 0;

		/// <summary>
		/// Runs once per box and classifies each generated box. Sections go to the front. Rows and
		/// row groups are inserted at insertIndex, which moves past every inserted section, row and
		/// group. Paragraphs are inserted at insertIndex without moving it, so a later row lands
		/// ahead of them. Inline boxes and the children of a DomChildrenBox become columns, and
		/// only the first InlineLayout becomes the caption.
		/// </summary>
		protected virtual void BuildChildren()
		{
			if (children != null)
				return;

			// The field is assigned before the loop so that the Children getter used below returns
			// this list instead of rebuilding it.
			children = new List<LayoutBox2>();
			// An element with no child nodes yields a table with no rows and no columns.
			if (Content.Element.FirstChild == null)
				return;

			BoxEnumerator enumerator = BoxEnumerator.Create(Content.Element.FirstChild, this, false, Context);
			int insertIndex = 0;
			while (enumerator.MoveNext())
			{
				LayoutBox2 box = enumerator.Current;
				if (box == null)
					continue;

				if (box is InlineLayout)
				{
					if (caption == null)
						caption = (InlineLayout)box;
				}
				else if (box is SectionBox)
				{
					Children.Insert(0, box);
					insertIndex++;
				}
				else if (box is ParagraphBox)
				{
					Children.Insert(insertIndex, box);
				}
				else if (box is InlineBox)
				{
					Columns.Add(box);
				}
				else if (box is DomChildrenBox)
				{
					Columns.AddRange(((DomChildrenBox)box).Children);
				}
				else if (box is FlowBox || box is PageFlowBox)
				{
					Children.Insert(insertIndex, box);
					insertIndex++;
				}
				else
				{
					// wrap loose boxes into an anonymous row
					bool rowPending = true;
					// Loose boxes are gathered into one anonymous row until a caption, section,
					// paragraph, column, row or group box ends the run. The inner loop shares the
					// enumerator, so the boxes it consumes are not seen again by the outer loop.
					PageFlowBox row = new PageFlowBox(ComputedStyle(), this, Context);
					row.Children.Add(box);
					while (enumerator.MoveNext())
					{
						box = enumerator.Current;
						// A caption met here replaces any earlier caption, and the pending row is
						// appended at the end of the list rather than at insertIndex.
						if (box is InlineLayout)
						{
							row.GroupLineBoxes();
							caption = (InlineLayout)box;
							Children.Add(row);
							rowPending = false;
							break;
						}
						if (box is SectionBox)
						{
							row.GroupLineBoxes();
							Children.Insert(insertIndex, row);
							insertIndex++;
							rowPending = false;
							Children.Insert(0, box);
							insertIndex++;
							break;
						}
						if (box is ParagraphBox)
						{
							row.GroupLineBoxes();
							Children.Insert(insertIndex, row);
							insertIndex++;
							rowPending = false;
							Children.Insert(insertIndex, box);
							break;
						}
						// A column box ends the run without inserting the row; rowPending stays
						// true, so the row is inserted below, after the column has been recorded.
						if (box is InlineBox)
						{
							Columns.Add(box);
							break;
						}
						if (box is FlowBox || box is PageFlowBox)
						{
							row.GroupLineBoxes();
							Children.Insert(insertIndex, row);
							insertIndex++;
							rowPending = false;
							Children.Insert(insertIndex, box);
							insertIndex++;
							break;
						}
						row.Children.Add(box);
					}
					// Reached when the run ended at a column box or when the enumerator ran out.
					if (rowPending)
					{
						row.GroupLineBoxes();
						Children.Insert(insertIndex, row);
						insertIndex++;
					}
				}
			}

			// The first row gives a base column count, the sum of its cells' column spans; rows
			// are expected to hold only TableCell2 children.
			int columnCount = 0;
			PageFlowBox firstRow = GetFirstRow(this);
			if (firstRow != null)
			{
				foreach (TableCell2 cell in firstRow.Children)
				{
					columnCount += cell.ColumnSpan;
				}
			}

			string tableLayout = ComputedStyle().GetPropertyValue("table-layout");
			// For any layout other than fixed, every row is scanned, and the widest row sets the
			// count, including columns still occupied by row spans from earlier rows.
			if (!"fixed".Equals(tableLayout, StringComparison.InvariantCultureIgnoreCase))
			{
				int rowCount = GetRowIndex(this, GetLastRow(this)) + 1;
				// pending row spans: remaining rows and number of columns they occupy
				List<KeyValuePair<int, int>> rowSpans = new List<KeyValuePair<int, int>>();
				// Example: row 0 holds a rowspan-2 cell and a colspan-2 cell, giving 3 columns and
				// a pending entry (1, 1); row 1 gains 1 from that entry, which drops to (0, 1),
				// plus 2 from a colspan-2 cell, also 3. Entries that reach zero stay in the list
				// but add nothing.
				for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
				{
					PageFlowBox row = GetRowAt(this, rowIndex);
					if (row == null)
						continue;

					int rowColumns = 0;
					for (int i = 0; i < rowSpans.Count; i++)
					{
						if (rowSpans[i].Key > 0)
						{
							rowColumns += rowSpans[i].Value;
							rowSpans[i] = new KeyValuePair<int, int>(rowSpans[i].Key - 1, rowSpans[i].Value);
						}
					}
					foreach (TableCell2 cell in row.Children)
					{
						rowColumns += cell.ColumnSpan;
						if (cell.RowSpan > 1)
						{
							rowSpans.Add(new KeyValuePair<int, int>(cell.RowSpan - 1, cell.ColumnSpan));
						}
					}
					columnCount = Math.Max(rowColumns, columnCount);
				}
			}

			// Pads Columns with anonymous InlineBox instances until it holds at least columnCount
			// entries; existing extra columns are kept.
			while (Columns.Count < columnCount)
			{
				Columns.Add(new InlineBox(this, Context));
			}
		}

		#endregion

		#region Table layout data

		/// <summary>
		/// Gets the desired width of this table
		/// </summary>
		internal float ResolvedWidth
		{
			// Returns the container-width share for a percentage, -1 for auto, or the absolute
			// length otherwise, then caps the result at MaxSize.Width. Example: 50% of a container
			// child width of 10000 gives 5000, lowered to 4000 if MaxSize.Width is 4000. Without a
			// width property, MaxSize.Width is returned.
			get
			{
				float childWidth = MaxSize.Width;
				float width = childWidth;
				ICssValueBase prop = ComputedStyle().GetPropertyCssValue("width");
				if (prop == null)
					return width;
				if (((CssPrimitiveValue)prop).PrimitiveType == CssPrimitiveType.Percentage)
				{
					width = (float)(this.Container.ChildSize.Width *
									((CssPrimitiveValue)prop).GetFloatValue(CssPrimitiveType.Percentage));
					width /= 100;
				}

				else if ("auto".Equals(prop.CssText, StringComparison.InvariantCultureIgnoreCase))
				{
					width = -1;
				}

				else
				{
					width = (((CssPrimitiveValue)prop).GetAbsoluteLength());
				}
				if (childWidth < width)
					width = childWidth;
				return width;
			}
		}

		/// <summary>
		/// The container's available width less this table's left and right margins, borders and
		/// paddings, whatever the border model; unlike the inset methods it does not depend on
		/// border colours.
		/// </summary>
		internal float InnerWidth => Container.ChildSize.Width - (boxStyle.Margins[(int)BoxSide.Left] +
					  boxStyle.Margins[(int)BoxSide.Right] + boxStyle.BorderWidths[(int)BoxSide.Left] + boxStyle.BorderWidths[(int)BoxSide.Right] +
					  boxStyle.Paddings[(int)BoxSide.Left] + boxStyle.Paddings[(int)BoxSide.Right]);

		/// <summary>
		/// True when a width property is present and is not auto.
		/// </summary>
		internal bool HasExplicitWidth
		{
			get
			{
				ICssValueBase prop = ComputedStyle().GetPropertyCssValue("width");
				return prop != null && !"auto".Equals(prop.CssText, StringComparison.InvariantCultureIgnoreCase);
			}
		}

		internal TableSpacing Spacing => spacing;

		/// <summary>
		/// Created on first access, so BuildChildren can add to it before any column count is
		/// known.
		/// </summary>
		internal IList<LayoutBox2> Columns
		{
			get
			{
				if (columns == null)
					columns = new List<LayoutBox2>();
				return columns;
			}
		}

		#endregion

		#region Splitting

		/// <summary>
		/// Only the first child is asked, because the loop returns on its first pass; a table with
		/// no children never forces a split.
		/// </summary>
		public override bool ForceToSplit(float maxHeight)
		{
			foreach (LayoutBox2 box in Children)
			{
				return box.ForceToSplit(maxHeight);
			}

			return false;
		}

		#endregion

		#endregion

		#region Insets

		/// <summary>
		/// Width is the left inset and height the top inset. With separate borders each is margin
		/// plus padding plus border width. With collapsed borders the padding is left out and the
		/// half width from collapsedBorderWidths is used, so a margin of 100 and a resolved
		/// collapsed border of 40 give 100 + 20 = 120. When the style reports no border colours the
		/// whole inset is zero, margins included.
		/// </summary>
		internal SizeF GetTopLeftInsets()
		{
			if (boxStyle.HasNoBorderColors)
				return SizeF.Empty;

			SizeF paddingAndBorders = SizeF.Empty;

			paddingAndBorders.Width += boxStyle.Margins[(int)BoxSide.Left];
			paddingAndBorders.Height += boxStyle.Margins[(int)BoxSide.Top];

			if (this.Spacing.SeparateBorders)
			{
				paddingAndBorders.Width += boxStyle.Paddings[(int)BoxSide.Left];
				paddingAndBorders.Height += boxStyle.Paddings[(int)BoxSide.Top];

				paddingAndBorders.Width += boxStyle.BorderWidths[(int)BoxSide.Left];
				paddingAndBorders.Height += boxStyle.BorderWidths[(int)BoxSide.Top];
			}
			else
			{
				paddingAndBorders.Width += collapsedBorderWidths[(int)BoxSide.Left];
				paddingAndBorders.Height += collapsedBorderWidths[(int)BoxSide.Top];
			}

			return paddingAndBorders;
		}

		/// <summary>
		/// Mirror of GetTopLeftInsets for the right side (width) and the bottom side (height);
		/// MeasureContent adds it to the final size.
		/// </summary>
		internal SizeF GetBottomRightInsets()
		{
			if (boxStyle.HasNoBorderColors)
				return SizeF.Empty;

			SizeF paddingAndBorders = SizeF.Empty;

			paddingAndBorders.Width += boxStyle.Margins[(int)BoxSide.Right];
			paddingAndBorders.Height += boxStyle.Margins[(int)BoxSide.Bottom];

			if (this.Spacing.SeparateBorders)
			{
				paddingAndBorders.Width += boxStyle.Paddings[(int)BoxSide.Right];
				paddingAndBorders.Height += boxStyle.Paddings[(int)BoxSide.Bottom];

				paddingAndBorders.Width += boxStyle.BorderWidths[(int)BoxSide.Right];
				paddingAndBorders.Height += boxStyle.BorderWidths[(int)BoxSide.Bottom];
			}
			else
			{
				paddingAndBorders.Width += collapsedBorderWidths[(int)BoxSide.Right];
				paddingAndBorders.Height += collapsedBorderWidths[(int)BoxSide.Bottom];
			}

			return paddingAndBorders;
		}

		#endregion

		/// <summary>
		/// Runs the table algorithm chosen by table-layout, then places boxes top to bottom: the
		/// optional top caption, row spacing, each row followed by row spacing, and an optional
		/// bottom caption, and finally stretches every column box over the rows. In this method,
		/// left holds the running vertical position, top the horizontal start, width the running
		/// bottom edge and currentHeight the running right edge, matching how they are passed as Y
		/// and X to PointF.
		/// </summary>
		protected override SizeF MeasureContent(SizeF maxSize)
		{
			BuildChildren();
			float width = 0;

			float currentHeight;

			// The value returned by LayoutEngine seeds the right edge and is also the width
			// offered to the caption.
			if ("fixed".Equals(this.ComputedStyle().GetPropertyValue("table-layout"), StringComparison.InvariantCultureIgnoreCase))
				currentHeight = LayoutEngine.LayoutFixedTable(this);
			else
				currentHeight = LayoutEngine.LayoutAutomaticTable(this);

			SizeF paddingAndBorder = GetTopLeftInsets();
			SizeF margin = GetBottomRightInsets();

			float left = paddingAndBorder.Height;
			float top = paddingAndBorder.Width;
			bool hasBottomCaption = false;

			if (caption != null)
			{
				string sCaptionSide = caption.ComputedStyle().GetPropertyValue("caption-side");

				if ("bottom".Equals(sCaptionSide, StringComparison.InvariantCultureIgnoreCase))
				{
					hasBottomCaption = true;
				}

				// A top caption is measured first and pushes the rows down by its height; the
				// right edge is then reset to the caption's right edge.
				if (!hasBottomCaption)
				{
					SizeF captionSize = new SizeF(currentHeight, maxSize.Height);
					SizeF captionSizeMeasured = caption.Measure(captionSize);
					caption.Location = new PointF(top, left);
					left += captionSizeMeasured.Height;

					width = left;
					currentHeight = caption.Location.X + caption.Size.Width;
				}
			}

			// columnTop marks the top of the row area, below any top caption, where the column
			// boxes begin.
			float columnTop = left;
			float rowSpacing = 0;
			float columnSpacing = 0;

			// Row and column spacing apply only with separate borders; in the collapsed model both
			// stay zero.
			if (spacing.SeparateBorders)
			{
				rowSpacing = spacing.VerticalSpacing;
				columnSpacing = spacing.HorizontalSpacing;
			}
			left += rowSpacing;

			// Each row is measured at the origin with ChildSize and only then moved to its place.
			// Example with vertical spacing 30, zero insets and rows 200 and 300 high: the rows
			// sit at 30 and 260, the bottom edge reaches 560, and the trailing spacing makes it
			// 590.
			foreach (LayoutBox2 currentRow in this.Children)
			{
				currentRow.Location = PointF.Empty;
				currentRow.Measure(this.ChildSize);

				currentRow.Location = new PointF(top, left);
				width = Math.Max(left + currentRow.Size.Height, width);
				currentHeight = Math.Max(top + currentRow.Size.Width, currentHeight);

				left = left + currentRow.Size.Height + rowSpacing;
			}

			width += rowSpacing;

			// tableBottom is taken before a bottom caption is added, so the column boxes end at
			// the last row plus trailing spacing and do not cover the caption.
			float tableBottom = width;
			if (hasBottomCaption)
			{
				SizeF captionSize = new SizeF(currentHeight, maxSize.Height);
				SizeF captionSizeMeasured = caption.Measure(captionSize);
				caption.Location = new PointF(top, left);
				width += captionSizeMeasured.Height;
				currentHeight = Math.Max(caption.Location.X + caption.Size.Width, currentHeight);
			}

			// Column boxes are laid left to right from the horizontal start plus one column
			// spacing, each advanced by its own width plus the spacing; Columns must hold only
			// InlineBox entries here.
			float cellTop = top + columnSpacing;
			foreach (InlineBox cell in this.Columns)
			{
				cell.Location = new PointF(cellTop, columnTop);
				cell.SetHeight(tableBottom - columnTop);

				cellTop += cell.Width + columnSpacing;
			}

			// The right and bottom insets are added last; the stored size is what Size returns.
			size = new SizeF(currentHeight + margin.Width, width + margin.Height);
			return size;
		}

		public override SizeF Size => size;

		/// <summary>
		/// Draws only the slice of the table that the current layout status assigns to this page; a
		/// box whose status is Complete or the default draws nothing. The canvas state is pushed
		/// and the transform moved to the table's location, so every coordinate below is
		/// table-relative until the final PopState.
		/// </summary>
		public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
		{
			if (content.CurrentBoxStatus.Status == BoxLayoutStatus.Complete || content.CurrentBoxStatus.Status == default(BoxLayoutStatus))
				return;

			RectangleF tableBounds = new RectangleF(this.Location, this.Size);
			context.Canvas.PushState();

			context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, tableBounds.Location.X, tableBounds.Location.Y, MatrixOrderEx.Prepend);
			var canvas = context.Canvas;
			var style = ComputedStyle();
			var backgroundColor = style.GetPropertyCssValue("background-color");
			Color toPaint = Color.Transparent;
			if (backgroundColor != null)
				toPaint = BlockBox.ParseColor(backgroundColor);
			// startsHere and endsHere tell whether the table's top and bottom edges fall on this
			// page; with no children both stay true.
			bool startsHere = true;
			bool endsHere = true;
			var status = content.CurrentBoxStatus;
			if (SortedChildren.Count > 0)
			{
				if (!BorderPainter.IsExhausted(this, status))
					startsHere = false;
				if (!BorderPainter.IsAllLaidOut(status))
					endsHere = false;
			}

			var clippingRect = new RectangleF(0, 0, this.Size.Width, this.Size.Height);
			// When the table continues from an earlier page, the clip starts at the first
			// unfinished box. Its Y is added to the Y of each container up to this table to get a
			// table-relative offset.
			if (!startsHere)
			{
				LayoutBox2 startingElement = BorderPainter.FindFirstUnfinishedBox(this, status);
				var topOffset = startingElement.Location.Y;
				for (LayoutBox2 parentOfStartingElement = startingElement.Container as LayoutBox2;
					parentOfStartingElement != null;
					parentOfStartingElement = parentOfStartingElement.Container as LayoutBox2)
				{
					if (parentOfStartingElement == this)
						break;
					topOffset += parentOfStartingElement.Location.Y;
				}

				clippingRect.Y = clippingRect.Y + topOffset;
				clippingRect.Height -= topOffset;
			}

			// When the table continues on a later page, the clip ends at the bottom of the last
			// unfinished box. Example: a table 1000 high whose last unfinished box ends at 600
			// loses 400 from the clip height.
			if (!endsHere)
			{
				LayoutBox2 endingElement = BorderPainter.FindLastUnfinishedBox(this, status);
				var bottomOffset = endingElement.Location.Y;
				bottomOffset += endingElement.Size.Height;
				for (LayoutBox2 parentOfStartingElement = endingElement.Container as LayoutBox2;
					parentOfStartingElement != null;
					parentOfStartingElement = parentOfStartingElement.Container as LayoutBox2)
				{
					if (parentOfStartingElement == this)
						break;
					bottomOffset += parentOfStartingElement.Location.Y;
				}

				clippingRect.Height = clippingRect.Height - (this.Size.Height - bottomOffset);
			}

			// Margins at indices 3 and 1 shrink the clip horizontally; index 0 applies only when
			// the top edge is drawn here, and index 2 only when the bottom edge is.
			if (!boxStyle.HasNoBorderColors)
			{
				clippingRect.X += boxStyle.Margins[3];
				clippingRect.Y = clippingRect.Y + (startsHere ? boxStyle.Margins[0] : 0);
				clippingRect.Width -= boxStyle.Margins[1] + boxStyle.Margins[3];
				clippingRect.Height = clippingRect.Height - ((endsHere ? boxStyle.Margins[2] : 0) + (startsHere ? boxStyle.Margins[0] : 0));
			}

			// A background image takes precedence; otherwise any colour with nonzero alpha fills
			// the clip.
			if (!string.IsNullOrEmpty(this.BackgroundImage))
			{
				IImageLocatorService imageService = this.Context.ImageService;
				var repeatValue = TextLayoutHelper.ParseBackgroundRepeat(style.GetPropertyCssValue("background-repeat").CssText);
				GraphicalUtils.FillBackground(BorderPainter.GetImage(imageService, BackgroundImage), canvas, clippingRect, repeatValue, null, null);
			}
			else if (toPaint.A != Color.Transparent.A)
			{
				using (var fillBrush = canvas.CreateSolidBrush(toPaint))
				{
					canvas.FillRectangle(fillBrush, clippingRect);
				}
			}
			// Children that implement IPageBreakSettings take the next status entry in order,
			// swapped into content and restored after drawing. Other children are drawn whole
			// through a fresh DrawState that covers every index, when their index lies within the
			// status range or the status is All. resultInd counts only the status entries
			// consumed, so it can lag behind i.
			int resultInd = 0;
			for (int i = 0; i < SortedChildren.Count; i++)
			{
				if (SortedChildren[i] is IPageBreakSettings
					&& status.HasChildren && status.Children.Count > resultInd)
				{
					content.CurrentBoxStatus = content.CurrentBoxStatus.Children[resultInd];
					SortedChildren[i].Draw(context, content);
					resultInd++;
					content.CurrentBoxStatus = status;
				}
				else if (i >= status.StartIndex &&
					(i <= status.EndIndex || status.Status == BoxLayoutStatus.All))
				{
					var nestedContent = new DrawState()
					{
						CurrentBoxStatus = new LayoutBox(0, -1, int.MaxValue, BoxLayoutStatus.All),
						CurrentPageNumber = content.CurrentPageNumber
					};
					SortedChildren[i].Draw(context, nestedContent);
				}
			}
			// draw border of table.
			if (this.spacing.SeparateBorders)
			{
				// The outer border is painted here only with separate borders, clipped to the same
				// rectangle and told which edges fall on this page.
				BoxBorderRenderer tableBorder = new BoxBorderRenderer(this.boxStyle, clippingRect, context.Canvas, startsHere, endsHere);
				tableBorder.ProcessDrawBorders();
			}
			// The caption is drawn after the rows with the table's own status, which is restored
			// before the canvas state is popped.
			if (this.caption != null)
				this.caption.Draw(context, content);
			content.CurrentBoxStatus = status;
			context.Canvas.PopState();

		}

		#region Abstract Table Logic

		/// <summary>
		/// Looks only at the first child: a row is returned directly and a row group is searched
		/// recursively. Any other first child, such as a section placed at the front by
		/// BuildChildren, gives null.
		/// </summary>
		internal static PageFlowBox GetFirstRow(ILayoutBox box)
		{
			if (box.Children.Count > 0)
			{
				LayoutBox2 firstChild = box.Children[0];
				if (firstChild is PageFlowBox)
				{
					return firstChild as PageFlowBox;
				}
				else if (firstChild is FlowBox)
				{
					return GetFirstRow(firstChild as FlowBox);
				}
			}
			return null;
		}

		/// <summary>
		/// Same rule as GetFirstRow, applied to the last child.
		/// </summary>
		internal static PageFlowBox GetLastRow(ILayoutBox box)
		{
			if (box.Children.Count > 0)
			{
				LayoutBox2 lastChild = box.Children[box.Children.Count - 1];
				if (lastChild is PageFlowBox)
				{
					return lastChild as PageFlowBox;
				}
				else if (lastChild is FlowBox)
				{
					return GetLastRow(lastChild as FlowBox);
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the height limits of colSpan consecutive rows starting at rowGroup's index. Each
		/// row after the first also adds hspacing plus its ChildTop, and each row before the last
		/// adds its ChildSpacing; rows that GetRowAt cannot find add nothing. Example with colSpan
		/// 2, limits 100 and 150, hspacing 10, a second ChildTop of 5 and a first ChildSpacing of
		/// 3: 100 + 3 + 150 + 10 + 5 = 268.
		/// </summary>
		internal static float GetSpanExtent(ILayoutBox root, PageFlowBox rowGroup, int colSpan, float hspacing)
		{
			if (root == null || rowGroup == null || colSpan <= 0)
			{
				return 0;
			}
			float width = 0;
			int rowGroupIndex = TableBox.GetRowIndex(root, rowGroup);
			for (int i = rowGroupIndex; i < rowGroupIndex + colSpan; i++)
			{
				PageFlowBox group = TableBox.GetRowAt(root, i);
				if (group != null)
				{
					width += group.ChildHeightLimit;
					if (i > rowGroupIndex)
					{
						width += hspacing + group.ChildTop;
					}
					if (i < rowGroupIndex + colSpan - 1)
					{
						width += group.ChildSpacing;
					}
				}
			}
			return width;
		}

		/// <summary>
		/// Numbers rows with i, which advances by one for each top-level child, rows and non-rows
		/// alike; the rows inside a group at position i are matched as i + j. Children [section,
		/// group of three rows] therefore put those rows at indexes 1, 2 and 3. Returns null when
		/// no row has that index.
		/// </summary>
		internal static PageFlowBox GetRowAt(ILayoutBox parent, int index)
		{
			int i = 0;
			while (parent.Children.Count > i)
			{
				LayoutBox2 child = parent.Children[i];
				if (child is PageFlowBox)
				{
					if (i == index)
					{
						return child as PageFlowBox;
					}
					i++;
				}
				else if (child is FlowBox)
				{
					int j = 0;
					while ((child as FlowBox).Children.Count > j)
					{
						LayoutBox2 first = (child as FlowBox).Children[j];
						if (first is PageFlowBox)
						{
							if (i + j == index)
							{
								return first as PageFlowBox;
							}
						}
						j++;
					}
					i++;
				}
				else
				{
					i++;
				}
			}
			return null;
		}

		/// <summary>
		/// Inverse of GetRowAt with the same numbering; a row that is not found yields 0, the same
		/// result as a row at index 0.
		/// </summary>
		internal static int GetRowIndex(ILayoutBox parent, PageFlowBox child)
		{
			int i = 0;
			while (parent.Children.Count > i)
			{
				LayoutBox2 firstChild = parent.Children[i];
				if (firstChild is PageFlowBox)
				{
					if (firstChild == child)
					{
						return i;
					}
					i++;
				}
				else if (firstChild is FlowBox)
				{
					int j = 0;
					while ((firstChild as FlowBox).Children.Count > j)
					{
						LayoutBox2 nextChild = (firstChild as FlowBox).Children[j];
						if (nextChild is PageFlowBox)
						{
							if (nextChild == child)
							{
								return i + j;
							}
						}
						j++;
					}
					i++;
				}
				else
				{
					i++;
				}
			}
			return 0;
		}

		#endregion

		#region Conflict Borders Resolvers

		/// <summary>
		/// Resolves left and right cell edges, then resolves top and bottom edges through
		/// ResolveRowBorders. Rows are gathered from top-level rows and the children of row groups,
		/// and each is used as a PageFlowBox of TableCell2 cells. Where a competing border compares
		/// greater, the cell's border style, colour and width are replaced and its borders
		/// refreshed; half of the resulting width then goes into the column offsets.
		/// </summary>
		internal void ResolveColumnBorders()
		{
			ArrayList allRows = new ArrayList();
			foreach (LayoutBox2 child in this.Children)
			{
				if (child is PageFlowBox)
				{
					allRows.Add(child);
					continue;
				}
				else if (child is FlowBox)
				{
					foreach (LayoutBox2 rowChild in (child as FlowBox).Children)
					{
						allRows.Add(rowChild);
					}
				}
			}
			for (int rowIndex = 0; rowIndex < allRows.Count; rowIndex++)
			{
				PageFlowBox row = allRows[rowIndex] as PageFlowBox;
				for (int i = 0; i < row.Children.Count; i++)
				{
					TableCell2 cell = row.Children[i] as TableCell2;
					// Cells whose style reports no border colours are skipped and leave column
					// offsets and collapsed widths untouched.
					if (cell.Style.HasNoBorderColors)
					{
						continue;
					}
					InlineBox columnData = this.Columns[cell.ColumnIndex] as InlineBox;
					BorderElement borderRegion_left = new BorderElement(cell.Style, BoxSide.Left);
					BorderElement borderRegion_temp = new BorderElement(columnData.StyleBox, BoxSide.Left);
					// In the first column, the strongest of the table, column and row left borders
					// competes with the cell's own. The winner's width goes to
					// UpdateCollapsedBorder, and half of the cell's left width goes to the
					// column's RightOffset.
					if (cell.ColumnIndex == 0)
					{
						BorderElement borderRegion_table = new BorderElement(this.boxStyle, BoxSide.Left);
						if (borderRegion_table > borderRegion_temp)
						{
							borderRegion_temp = borderRegion_table;
						}
						BorderElement borderRegion_header = new BorderElement(row.Style, BoxSide.Left);
						if (borderRegion_temp > borderRegion_header)
						{
							borderRegion_header = borderRegion_temp;
						}
						if (borderRegion_header > borderRegion_left)
						{
							borderRegion_left = borderRegion_header;
							cell.Style.BorderStyles[3] = borderRegion_header.Style;
							cell.Style.BorderColors[3] = borderRegion_header.Color;
							cell.Style.BorderWidths[3] = borderRegion_header.Width;
							cell.UpdateBorders();
						}

						this.UpdateCollapsedBorder(borderRegion_left.Width, BoxSide.Left);

						columnData.RightOffset = Math.Max(columnData.RightOffset, cell.Style.BorderWidths[3] / 2.0f);
					}
					else
					{
						// Inner left edges compare only the column border with the cell's. Half
						// the final width widens both the previous column's GapAfter and this
						// column's RightOffset; a 4-wide column border beating a 2-wide cell
						// border makes both at least 2.
						if (borderRegion_temp > borderRegion_left)
						{
							cell.Style.BorderStyles[3] = borderRegion_temp.Style;
							cell.Style.BorderColors[3] = borderRegion_temp.Color;
							cell.Style.BorderWidths[3] = borderRegion_temp.Width;
							cell.UpdateBorders();
						}
						InlineBox pre_columnData = this.Columns[cell.ColumnIndex - 1] as InlineBox;
						if (pre_columnData != null)
						{
							pre_columnData.GapAfter = Math.Max(pre_columnData.GapAfter, cell.Style.BorderWidths[3] / 2.0f);
						}
						columnData.RightOffset = Math.Max(columnData.RightOffset, cell.Style.BorderWidths[3] / 2.0f);
					}
					// For a spanning cell, the right edge belongs to the last spanned column.
					if (cell.ColumnSpan > 1)
					{
						columnData = this.Columns[cell.ColumnIndex + cell.ColumnSpan - 1] as InlineBox;
					}
					BorderElement borderRegionRight = new BorderElement(cell.Style, BoxSide.Right);
					BorderElement borderRegionRight_temp = new BorderElement(columnData.StyleBox, BoxSide.Right);
					// A cell reaching the last column also competes with the table and row right
					// borders and updates the collapsed right width.
					if (cell.ColumnIndex + cell.ColumnSpan - 1 >= this.Columns.Count - 1)
					{
						BorderElement borderRegionRight_table = new BorderElement(this.boxStyle, BoxSide.Right);
						if (borderRegionRight_table > borderRegionRight_temp)
						{
							borderRegionRight_temp = borderRegionRight_table;
						}
						BorderElement borderRegionRight_header = new BorderElement(row.Style, BoxSide.Right);
						if (borderRegionRight_temp > borderRegionRight_header)
						{
							borderRegionRight_header = borderRegionRight_temp;
						}
						if (borderRegionRight_header > borderRegionRight)
						{
							borderRegionRight = borderRegionRight_header;
							cell.Style.BorderStyles[1] = borderRegionRight_header.Style;
							cell.Style.BorderColors[1] = borderRegionRight_header.Color;
							cell.Style.BorderWidths[1] = borderRegionRight_header.Width;
							cell.UpdateBorders();
						}

						this.UpdateCollapsedBorder(borderRegionRight.Width, BoxSide.Right);

						columnData.GapAfter = Math.Max(columnData.GapAfter, cell.Style.BorderWidths[1] / 2.0f);
					}
					else
					{
						if (borderRegionRight_temp > borderRegionRight)
						{
							cell.Style.BorderStyles[1] = borderRegionRight_temp.Style;
							cell.Style.BorderColors[1] = borderRegionRight_temp.Color;
							cell.Style.BorderWidths[1] = borderRegionRight_temp.Width;
							cell.UpdateBorders();
						}
						// Inner right edges give half the width to the next column's RightOffset
						// and to this column's GapAfter.
						InlineBox last_columnData = this.Columns[cell.ColumnIndex + cell.ColumnSpan] as InlineBox;
						if (last_columnData != null)
						{
							last_columnData.RightOffset = Math.Max(last_columnData.RightOffset, cell.Style.BorderWidths[1] / 2.0f);
						}
						columnData.GapAfter = Math.Max(columnData.GapAfter, cell.Style.BorderWidths[1] / 2.0f);
					}
				}
			}
			this.ResolveRowBorders();
		}

		/// <summary>
		/// Applies the same scheme to top and bottom edges, using the rows' ChildTop and
		/// ChildSpacing instead of column offsets and gaps. The first row competes with the table,
		/// the cell's column and the row top borders. Later rows push half the top width into the
		/// previous row's ChildSpacing and into their own ChildTop.
		/// </summary>
		internal void ResolveRowBorders()
		{
			ArrayList allRows = new ArrayList();
			foreach (LayoutBox2 child in this.Children)
			{
				if (child is PageFlowBox)
				{
					allRows.Add(child);
					continue;
				}
				else if (child is FlowBox)
				{
					foreach (LayoutBox2 rowChild in (child as FlowBox).Children)
					{
						allRows.Add(rowChild);
					}
				}
			}
			for (int rowIndex = 0; rowIndex < allRows.Count; rowIndex++)
			{
				PageFlowBox row = allRows[rowIndex] as PageFlowBox;
				for (int i = 0; i < row.Children.Count; i++)
				{
					TableCell2 cell = row.Children[i] as TableCell2;
					if (cell.Style.HasNoBorderColors)
					{
						continue;
					}
					InlineBox tempColumn = this.Columns[cell.ColumnIndex] as InlineBox;
					BorderElement borderRegion = new BorderElement(cell.Style, BoxSide.Top);
					if (rowIndex == 0)
					{
						BorderElement borderRegion_table = new BorderElement(this.boxStyle, BoxSide.Top);
						BorderElement borderRegion_temp = new BorderElement(tempColumn.StyleBox, BoxSide.Top);
						if (borderRegion_table > borderRegion_temp)
						{
							borderRegion_temp = borderRegion_table;
						}
						BorderElement borderRegion_header = new BorderElement(row.Style, BoxSide.Top);
						if (borderRegion_temp > borderRegion_header)
						{
							borderRegion_header = borderRegion_temp;
						}
						if (borderRegion_header > borderRegion)
						{
							borderRegion = borderRegion_header;
							cell.Style.BorderStyles[0] = borderRegion_header.Style;
							cell.Style.BorderColors[0] = borderRegion_header.Color;
							cell.Style.BorderWidths[0] = borderRegion_header.Width;
							cell.UpdateBorders();
						}
						this.UpdateCollapsedBorder(borderRegion.Width, BoxSide.Top);
						row.ChildTop = Math.Max(row.ChildTop, cell.Style.BorderWidths[0] / 2.0f);
					}
					else
					{
						PageFlowBox pre_row = allRows[rowIndex - 1] as PageFlowBox;
						if (pre_row != null)
						{
							pre_row.ChildSpacing = Math.Max(pre_row.ChildSpacing, cell.Style.BorderWidths[0] / 2.0f);
						}
						row.ChildTop = Math.Max(row.ChildTop, cell.Style.BorderWidths[0] / 2.0f);
					}
					// row switches to the last spanned row for the bottom edge and is restored at
					// the end of the cell, so later cells of the same row see their own row.
					PageFlowBox temp = row;
					if (cell.RowSpan > 1)
					{
						row = allRows[rowIndex + cell.RowSpan - 1] as PageFlowBox;
					}
					borderRegion = new BorderElement(cell.Style, BoxSide.Bottom);
					// A cell reaching the last row competes with the table, column and row bottom
					// borders; otherwise half the bottom width goes to the next row's ChildTop and
					// to the spanned row's ChildSpacing.
					if (rowIndex + cell.RowSpan - 1 >= allRows.Count - 1)
					{
						BorderElement borderRegion_table = new BorderElement(this.boxStyle, BoxSide.Bottom);
						BorderElement borderRegion_temp = new BorderElement(tempColumn.StyleBox, BoxSide.Bottom);
						if (borderRegion_table > borderRegion_temp)
						{
							borderRegion_temp = borderRegion_table;
						}
						BorderElement borderRegion_header = new BorderElement(row.Style, BoxSide.Bottom);
						if (borderRegion_temp > borderRegion_header)
						{
							borderRegion_header = borderRegion_temp;
						}
						if (borderRegion_header > borderRegion)
						{
							borderRegion = borderRegion_header;
							cell.Style.BorderStyles[2] = borderRegion_header.Style;
							cell.Style.BorderColors[2] = borderRegion_header.Color;
							cell.Style.BorderWidths[2] = borderRegion_header.Width;
							cell.UpdateBorders();
						}

						this.UpdateCollapsedBorder(borderRegion.Width, BoxSide.Bottom);

						row.ChildSpacing = Math.Max(row.ChildSpacing, cell.Style.BorderWidths[2] / 2.0f);
					}
					else
					{
						PageFlowBox last_row = allRows[rowIndex + cell.RowSpan] as PageFlowBox;
						if (last_row != null)
						{
							last_row.ChildTop = Math.Max(last_row.ChildTop, cell.Style.BorderWidths[2] / 2.0f);
						}
						row.ChildSpacing = Math.Max(row.ChildSpacing, cell.Style.BorderWidths[2] / 2.0f);
					}
					row = temp;
				}
			}
		}

		#endregion

		#region Content width and paging

		#region Content width

		/// <summary>
		/// Sums the columns' minimum widths. It reads the columns field directly, so it expects the
		/// column list to exist already.
		/// </summary>
		public override float MinimumContentWidth
		{
			get
			{
				float result = 0;
				foreach (InlineBox col in this.columns)
				{
					result += col.MinimumContentWidth;
				}
				return result;
			}
		}

		/// <summary>
		/// Sums the columns' maximum widths, with the same expectation about the columns field.
		/// </summary>
		public override float MaximumContentWidth => this.columns.Sum(x => x.MaximumContentWidth);

		#endregion

		#region Paging

		/// <summary>
		/// Defaults to 2 unless the orphans style gives a number.
		/// </summary>
		public int OrphanMinimum => orphanMinimum;

		public int WidowMinimum => widowMinimum;

		/// <summary>
		/// The table never lets its content overflow a page.
		/// </summary>
		public bool ContentCanOverflow => false;

		public PageBreak PageBreakBefore => pageBreakBefore;

		public PageBreak PageBreakAfter => pageBreakAfter;

		public PageBreak PageBreakInside => pageBreakInside;

		/// <summary>
		/// Built once from the caption and Children, ordered with the default comparer of
		/// LayoutBox2; later changes to Children are not reflected.
		/// </summary>
		public override List<LayoutBox2> SortedChildren
		{
			get
			{
				if (sortedChildren == null)
				{
					sortedChildren = new List<LayoutBox2>();
					if (caption != null)
					{
						sortedChildren.Add(caption);
					}
					sortedChildren.AddRange(Children);
					sortedChildren.Sort();
				}
				return sortedChildren;
			}
		}

		#endregion

		#region Offset

		/// <summary>
		/// The parent's offset plus this box's location, cached. A result of (0, 0) cannot be told
		/// apart from the unset value, so it is computed again on each read.
		/// </summary>
		public PointF CurrentOffset
		{
			get
			{
				if (currentOffset.Equals((PointF)Point.Empty))
				{
					currentOffset = new PointF(this.Parent.CurrentOffset.X + this.Location.X,
									   this.Parent.CurrentOffset.Y + this.Location.Y);
				}
				return currentOffset;
			}
		}

		#endregion

		#region Tools
		/// <summary>
		/// orphans and widows are read as numbers and truncated to int, so 2.7 becomes 2.
		/// Page-break values are matched case-sensitively, and unrecognised values leave the field
		/// as it was: the enum's default for before and after, Avoid for inside. page-break-inside
		/// accepts only auto and avoid.
		/// </summary>
		private void ReadPageBreakSettings(ICssStyleDeclaration computedStyle)
		{
			ICssValueBase prop = computedStyle.GetPropertyCssValue("orphans");
			if (prop != null && prop is CssLength2)
			{
				orphanMinimum = (int)((CssLength2)prop).GetFloatValue(CssPrimitiveType.Number);
			}
			prop = computedStyle.GetPropertyCssValue("widows");
			if (prop != null && prop is CssLength2)
			{
				widowMinimum = (int)((CssLength2)prop).GetFloatValue(CssPrimitiveType.Number);
			}
			string temp = computedStyle.GetPropertyValue("page-break-before");
			if (temp != null)
			{
				switch (temp)
				{
					case "auto":
						pageBreakBefore = PageBreak.Auto;
						break;
					case "avoid":
						pageBreakBefore = PageBreak.Avoid;
						break;
					case "always":
						pageBreakBefore = PageBreak.Always;
						break;
					case "left":
						pageBreakBefore = PageBreak.Left;
						break;
					case "right":
						pageBreakBefore = PageBreak.Right;
						break;
				}
			}
			temp = computedStyle.GetPropertyValue("page-break-after");
			if (temp != null)
			{
				switch (temp)
				{
					case "auto":
						pageBreakAfter = PageBreak.Auto;
						break;
					case "avoid":
						pageBreakAfter = PageBreak.Avoid;
						break;
					case "always":
						pageBreakAfter = PageBreak.Always;
						break;
					case "left":
						pageBreakAfter = PageBreak.Left;
						break;
					case "right":
						pageBreakAfter = PageBreak.Right;
						break;
				}
			}
			temp = computedStyle.GetPropertyValue("page-break-inside");
			if (temp != null)
			{
				switch (temp)
				{
					case "auto":
						pageBreakInside = PageBreak.Auto;
						break;
					case "avoid":
						pageBreakInside = PageBreak.Avoid;
						break;
				}
			}
		}

		/// <summary>
		/// Acts only in the collapsed model: stores half of the larger of the table's own border
		/// width on that side and the resolved width. A table border of 20 and a resolved width of
		/// 30 store 15.
		/// </summary>
		private void UpdateCollapsedBorder(float width, BoxSide borderRegionPosition)
		{
			if (!this.Spacing.SeparateBorders)
			{
				collapsedBorderWidths[(int)borderRegionPosition] = Math.Max(boxStyle.BorderWidths[(int)borderRegionPosition], width) / 2;
			}
		}
		#endregion

		#endregion

		#region Nested types

		/// <summary>
		/// Minimal status holder that Draw hands to children drawn whole; it carries a status
		/// spanning every index and the current page number.
		/// </summary>
		private sealed class DrawState : IBoxStatusTracker
		{
			private LayoutBox currentBoxStatus;
			private int currentPageNumber;

			public LayoutBox CurrentBoxStatus
			{
				get { return currentBoxStatus; }
				set { currentBoxStatus = value; }
			}

			public int CurrentPageNumber
			{
				get { return currentPageNumber; }
				set { currentPageNumber = value; }
			}
		}


		#endregion
	}
}
