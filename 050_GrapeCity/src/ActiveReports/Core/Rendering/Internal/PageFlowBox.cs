/*
 * Lays out a horizontal run of table cells. Every child ends up as a TableCell2, and consecutive
 * non-cell boxes are wrapped together in a new cell styled like this box. ChildTop,
 * ChildHeightLimit and ChildSpacing are expected to be set before MeasureContent runs. Measuring
 * puts every cell at ChildTop, gives the cells a common height and baseline, and stretches
 * row-spanning cells through the enclosing TableBox. The box is built either from an element or
 * from an explicit style, which then replaces ComputedStyle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class PageFlowBox : ContainerBox, ILayoutBox, IPageBreakSettings
	{
		private PointF currentOffset = Point.Empty;

		private int orphanMinimum = 2;

		private int widowMinimum = 2;

		/// <summary>
		/// Same defaults as FlowBox: 2 for orphans and widows, and Avoid for page-break-inside
		/// unless the style says otherwise.
		/// </summary>
		private PageBreak pageBreakInside = PageBreak.Avoid;

		private PageBreak pageBreakBefore;

		private PageBreak pageBreakAfter;

		/// <summary>
		/// Height given to each single-row cell; a larger CSS height on the element raises it
		/// during measuring, and the raised value stays in the field.
		/// </summary>
		private float childHeightLimit;

		private float childTop;

		private float childSpacing;

		private IList<LayoutBox2> children;

		private List<LayoutBox2> sortedChildren;

		private BoxStyle boxStyle;

		private ICssStyleDeclaration explicitStyle;

		public override IList<LayoutBox2> Children
		{
			get
			{
				BuildChildren();
				return children;
			}
		}

		public override bool HasChildren => Children.Count > 0;

		public int OrphanMinimum => orphanMinimum;

		public int WidowMinimum => widowMinimum;

		/// <summary>
		/// Unlike FlowBox, this box lets its content overflow.
		/// </summary>
		public bool ContentCanOverflow => true;

		/// <summary>
		/// Reads the children field directly, so Children must have been read first; otherwise
		/// AddRange receives null. The list is cached after the first call.
		/// </summary>
		public override List<LayoutBox2> SortedChildren
		{
			get
			{
				if (sortedChildren == null)
				{
					sortedChildren = new List<LayoutBox2>();
					sortedChildren.AddRange(children);
					sortedChildren.Sort();
				}
				return sortedChildren;
			}
		}

		public PointF CurrentOffset
		{
			get
			{
				if (currentOffset.Equals(PointF.Empty))
				{
					currentOffset = new PointF(Parent.CurrentOffset.X + Location.X, Parent.CurrentOffset.Y + Location.Y);
				}
				return currentOffset;
			}
		}

		internal BoxStyle Style => boxStyle;

		public PageBreak PageBreakBefore => pageBreakBefore;

		public PageBreak PageBreakAfter => pageBreakAfter;

		public PageBreak PageBreakInside => pageBreakInside;

		public ILayoutBox Parent => base.Container;

		public SizeF ChildSize
		{
			get
			{
				SizeF maxSize = MaxSize;
				SizeF leading = BlockBox.GetLeadingInsets(boxStyle);
				SizeF trailing = BlockBox.GetTrailingInsets(boxStyle);
				maxSize.Height -= leading.Height + trailing.Height;
				maxSize.Width -= leading.Width + trailing.Width;
				return maxSize;
			}
		}

		public SizeF MaxSize => GetMaxSize();

		internal float ChildHeightLimit
		{
			get
			{
				return childHeightLimit;
			}
			set
			{
				childHeightLimit = value;
			}
		}

		internal float ChildTop
		{
			get
			{
				return childTop;
			}
			set
			{
				childTop = value;
			}
		}

		internal float ChildSpacing
		{
			get
			{
				return childSpacing;
			}
			set
			{
				childSpacing = value;
			}
		}

		public PageFlowBox(ElementNode element, ILayoutBox container, RenderContext context)
			: base(ContentNode.Create(element), container, BoxType.Inline, context)
		{
			ICssStyleDeclaration style = ComputedStyle();
			boxStyle = new BoxStyle(style, (LayoutBox2)this);
			boxStyle.Margins = new float[4];
			ReadPageBreakSettings(style);
		}

		/// <summary>
		/// Margins are left as this BoxStyle sets them, unlike the element constructor, which
		/// zeroes them. With no content, BuildChildren yields an empty list and GroupLineBoxes can
		/// regroup boxes added through Children.
		/// </summary>
		public PageFlowBox(ICssStyleDeclaration style, ILayoutBox container, RenderContext context)
			: base(null, container, BoxType.Inline, context)
		{
			boxStyle = new BoxStyle(style, (LayoutBox2)this);
			explicitStyle = style;
			ReadPageBreakSettings(style);
		}

		/// <summary>
		/// Only the first child decides; with no children there is no forced split.
		/// </summary>
		public override bool ForceToSplit(float maxHeight)
		{
			foreach (LayoutBox2 child in Children)
			{
				return child.ForceToSplit(maxHeight);
			}
			return false;
		}

		/// <summary>
		/// Largest RowSpan among the cells, or 0 when there are none; every child must be a
		/// TableCell2.
		/// </summary>
		internal int MaxColumnSpan
		{
			get
			{
				int maxSpan = 0;
				foreach (TableCell2 child in Children)
				{
					maxSpan = Math.Max(maxSpan, child.RowSpan);
				}
				return maxSpan;
			}
		}

		private SizeF GetMaxSize()
		{
			SizeF result = SizeF.Empty;
			ILayoutBox container = base.Container;
			if (container != null)
			{
				result = container.ChildSize;
			}
			return result;
		}

		/// <summary>
		/// -1 means no baseline-aligned cell has a line. Otherwise it is the largest first-line
		/// baseline, which MeasureContent applies to every cell.
		/// </summary>
		private float GetMaxBaseline()
		{
			float baseline = -1f;
			foreach (TableCell2 child in Children)
			{
				if (child.VerticalAlign == CellVerticalAlign.Baseline && child.Lines.Count > 0)
				{
					baseline = Math.Max(baseline, child.Lines[0].Baseline);
				}
			}
			return baseline;
		}

		internal TableCell2 FindChildAtIndex(int index)
		{
			// Non-cell children are skipped; returns null when no cell has that column index.
			return Children.FirstOrDefault((LayoutBox2 w) => w is TableCell2 cell && cell.ColumnIndex == index) as TableCell2;
		}

		protected override SizeF MeasureContent(SizeF availableSize)
		{
			// Spacing comes from the nearest TableBox ancestor, not only the direct parent.
			// Without one, spacing stays 0 and borders are not treated as collapsed.
			ILayoutBox layoutBox = Parent;
			while (layoutBox != null && !(layoutBox is TableBox))
			{
				layoutBox = layoutBox.Parent;
			}
			TableBox tableBox = layoutBox as TableBox;
			bool collapsedBorders = false;
			float horizontalSpacing = 0f;
			float verticalSpacing = 0f;
			if (tableBox != null)
			{
				TableSpacing spacing = tableBox.Spacing;
				if (spacing.SeparateBorders)
				{
					spacing = tableBox.Spacing;
					horizontalSpacing = spacing.HorizontalSpacing;
					spacing = tableBox.Spacing;
					verticalSpacing = spacing.VerticalSpacing;
				}
				else
				{
					collapsedBorders = true;
				}
			}
			if (base.Content != null && base.Content.Element != null)
			{
				// Only a CssLength height changes childHeightLimit, and only by raising it.
				ICssValueBase height = ComputedStyle().GetPropertyCssValue("height");
				if (height != null && height is CssLength)
				{
					float specifiedHeight = ((CssPrimitiveValue)height).GetLengthValue();
					if (specifiedHeight > childHeightLimit)
					{
						childHeightLimit = specifiedHeight;
					}
				}
			}
			float baseline = GetMaxBaseline();
			foreach (TableCell2 child in Children)
			{
				child.Location = new PointF(child.Location.X, childTop);
				// Row-spanning cells take their height from TableBox.ComputeSpannedHeight and keep
				// their size when no table was found; other cells get childHeightLimit.
				if (child.RowSpan > 1)
				{
					if (layoutBox != null)
					{
						child.ApplyHeight(TableBox.ComputeSpannedHeight(layoutBox, this, child.RowSpan, verticalSpacing));
					}
				}
				else
				{
					child.ApplyHeight(childHeightLimit);
				}
				child.ApplyBaseline(baseline);
			}
			float totalHeight = 0f;
			float totalWidth = 0f;
			float gap = 0f;
			foreach (TableCell2 child2 in Children)
			{
				// collapsedBorders is only true when tableBox was found. In that mode the gap
				// after a cell comes from the column at the cell's last spanned index. If that
				// column is not an InlineBox, the previous gap carries over.
				if (collapsedBorders)
				{
					InlineBox column = tableBox.Columns[child2.ColumnIndex + child2.ColumnSpan - 1] as InlineBox;
					if (column != null)
					{
						gap = column.GapAfter;
					}
				}
				// Only single-row cells count toward the height, each adding childSpacing. For
				// example, childTop 0 with a cell 20 high and spacing 2 gives 22.
				if (child2.RowSpan == 1)
				{
					totalHeight = Math.Max(child2.Location.Y + child2.Size.Height + childSpacing, totalHeight);
				}
				totalWidth = Math.Max(child2.Location.X + child2.Size.Width + gap, totalWidth);
			}
			// Horizontal spacing is added once for the whole row. Cells at x 0 with width 100 and
			// at x 100 with width 50, with spacing 4, give 154.
			totalWidth += horizontalSpacing;
			return new SizeF(totalWidth, totalHeight);
		}

		internal override float ResolveClearance(float maxHeight, float childLastY, float desiredHeight)
		{
			// The bottom of this box plus desiredHeight; if that passes maxHeight, childLastY is
			// returned instead. With desiredHeight 10, Y 50 and height 30 the bottom is 90, so a
			// maxHeight of 80 returns childLastY.
			float bottom = desiredHeight + Location.Y + Size.Height;
			if (bottom > maxHeight)
			{
				return childLastY;
			}
			return bottom;
		}

		public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
		{
			if (content.CurrentBoxStatus.Status == BoxLayoutStatus.Complete || content.CurrentBoxStatus.Status == default(BoxLayoutStatus))
			{
				return;
			}
			LayoutBox status = content.CurrentBoxStatus;
			RectangleF rectangleF = new RectangleF(Location, Size);
			context.Canvas.PushState();
			context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, rectangleF.Location.X, rectangleF.Location.Y, MatrixOrderEx.Prepend);
			// Unlike FlowBox, children without nested children or without a spare status entry are
			// still drawn, using this box's status. Children that do not implement
			// IPageBreakSettings are skipped, and no background is painted.
			int statusIndex = 0;
			for (int i = 0; i < SortedChildren.Count; i++)
			{
				if (!(SortedChildren[i] is IPageBreakSettings child))
				{
					continue;
				}
				if (child.SortedChildren.Count > 0 && status.HasChildren && status.Children.Count > statusIndex)
				{
					content.CurrentBoxStatus = content.CurrentBoxStatus.Children[statusIndex];
					((LayoutBox2)child).Draw(context, content);
					statusIndex++;
					content.CurrentBoxStatus = status;
				}
				else
				{
					((LayoutBox2)child).Draw(context, content);
				}
			}
			context.Canvas.PopState();
		}

		protected virtual void BuildChildren()
		{
			if (children != null)
			{
				return;
			}
			children = new List<LayoutBox2>();
			// Without content the list stays empty, which is the case GroupLineBoxes works on.
			if (base.Content == null || base.Content.Element.FirstChild == null)
			{
				return;
			}
			BoxEnumerator enumerator = BoxEnumerator.Create(base.Content.Element.FirstChild, this, false, Context);
			while (enumerator.MoveNext())
			{
				LayoutBox2 current = enumerator.Current;
				if (current == null)
				{
					continue;
				}
				// A run of loose boxes goes into one new cell. The run ends at the next
				// TableCell2, which is added right after the run's cell. For example, A, B, C1, D
				// becomes cell(A, B), C1, cell(D).
				if (current is TableCell2)
				{
					Children.Add(current);
					continue;
				}
				bool addCell = true;
				TableCell2 cell = new TableCell2(ComputedStyle(), this, Context);
				// The cell holds a new box made from the same content with the cell as its
				// container, not the enumerated box itself.
				LayoutBox2 copy = LayoutBox2.Create(current.Content, cell, Context);
				cell.Children.Add(copy);
				while (enumerator.MoveNext())
				{
					current = enumerator.Current;
					if (current is TableCell2)
					{
						Children.Add(cell);
						addCell = false;
						Children.Add(current);
						break;
					}
					// Later loose boxes are also added as a copy recreated under the new cell.
					copy = LayoutBox2.Create(current.Content, cell, Context);
					cell.Children.Add(copy);
				}
				if (addCell)
				{
					Children.Add(cell);
				}
			}
		}

		internal void GroupLineBoxes()
		{
			// Acts only when the box has no element children, so the list holds only boxes added
			// through Children. It regroups them by the same rule as BuildChildren but moves the
			// existing boxes instead of recreating them.
			if (base.Content != null && base.Content.Element.FirstChild != null)
			{
				return;
			}
			if (children == null)
			{
				BuildChildren();
			}
			List<LayoutBox2> grouped = new List<LayoutBox2>();
			IEnumerator<LayoutBox2> enumerator = children.GetEnumerator();
			while (enumerator.MoveNext())
			{
				LayoutBox2 current = enumerator.Current;
				if (current is TableCell2)
				{
					grouped.Add(current);
					continue;
				}
				bool addCell = true;
				TableCell2 cell = new TableCell2(ComputedStyle(), this, Context);
				cell.Children.Add(current);
				while (enumerator.MoveNext())
				{
					current = enumerator.Current;
					if (current is TableCell2)
					{
						grouped.Add(cell);
						addCell = false;
						grouped.Add(current);
						break;
					}
					cell.Children.Add(current);
				}
				if (addCell)
				{
					grouped.Add(cell);
				}
			}
			// Every item in grouped is a TableCell2, so afterwards the list holds only cells.
			children.Clear();
			foreach (TableCell2 item in grouped)
			{
				children.Add(item);
			}
		}

		/// <summary>
		/// The style passed to the style constructor takes precedence over the element's computed
		/// style.
		/// </summary>
		public override ICssStyleDeclaration ComputedStyle()
		{
			if (explicitStyle != null)
			{
				return explicitStyle;
			}
			return base.ComputedStyle();
		}

		/// <summary>
		/// Parses the same way as FlowBox: orphans and widows are truncated to integers, and before
		/// and after accept five keywords. Inside accepts only auto or avoid. Any other value keeps
		/// the current setting.
		/// </summary>
		private void ReadPageBreakSettings(ICssStyleDeclaration style)
		{
			ICssValueBase value = style.GetPropertyCssValue("orphans");
			if (value is CssLength2 orphans)
			{
				orphanMinimum = (int)orphans.GetFloatValue(CssPrimitiveType.Number);
			}
			value = style.GetPropertyCssValue("widows");
			if (value is CssLength2 widows)
			{
				widowMinimum = (int)widows.GetFloatValue(CssPrimitiveType.Number);
			}
			switch (style.GetPropertyValue("page-break-before"))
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
			switch (style.GetPropertyValue("page-break-after"))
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
			switch (style.GetPropertyValue("page-break-inside"))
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
}
