/*
 * Lays out an element's child boxes as a vertical stack, draws them, and exposes the element's CSS
 * page-break, orphan and widow settings through IPageBreakSettings. Style and page-break values
 * are read once in the constructor. Children are built lazily on the first read of Children and
 * filtered to a fixed set of box types. MeasureContent places each child below the previous one.
 * Draw moves the canvas to this box's location, paints any background, then gives each nested
 * child its matching entry from the status tracker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class FlowBox : ContainerBox, ILayoutBox, IPageBreakSettings
	{
		private BoxStyle boxStyle;

		private IList<LayoutBox2> children;

		private PageBreak pageBreakBefore;

		private PageBreak pageBreakAfter;

		private List<LayoutBox2> sortedChildren;

		private PointF currentOffset = Point.Empty;

		/// <summary>
		/// Orphan and widow minimums stay at 2 unless the style gives them as a CssLength2 value.
		/// </summary>
		private int orphanMinimum = 2;

		private int widowMinimum = 2;

		/// <summary>
		/// Stays Avoid unless page-break-inside is exactly auto or avoid; the before and after
		/// fields keep their default enum value when no keyword matches.
		/// </summary>
		private PageBreak pageBreakInside = PageBreak.Avoid;

		public FlowBox(ElementNode element, ILayoutBox container, RenderContext context)
			: base(ContentNode.Create(element), container, BoxType.Inline, context)
		{
			ICssStyleDeclaration style = ComputedStyle();
			boxStyle = new BoxStyle(style, (LayoutBox2)this);
			// A new float[4] is all zeros, so margins add nothing to the insets taken from this
			// style.
			boxStyle.Margins = new float[4];
			ReadPageBreakSettings(style);
		}

		/// <summary>
		/// Space left for children is the container's child size less this box's leading and
		/// trailing insets. For example, a 500x800 container with insets of 10 wide and 5 high on
		/// each side leaves 480x790.
		/// </summary>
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

		public ILayoutBox Parent => base.Container;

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

		public PageBreak PageBreakBefore => pageBreakBefore;

		public PageBreak PageBreakAfter => pageBreakAfter;

		public PageBreak PageBreakInside => pageBreakInside;

		public bool ContentCanOverflow => false;

		/// <summary>
		/// Built once from Children and ordered by LayoutBox2's own comparison; children added
		/// after the first read do not appear here.
		/// </summary>
		public override List<LayoutBox2> SortedChildren
		{
			get
			{
				if (sortedChildren == null)
				{
					sortedChildren = new List<LayoutBox2>();
					sortedChildren.AddRange(Children);
					sortedChildren.Sort();
				}
				return sortedChildren;
			}
		}

		/// <summary>
		/// The parent's offset plus Location, cached after the first computation; a result of
		/// exactly (0,0) matches the empty marker and is recomputed on every read.
		/// </summary>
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

		/// <summary>
		/// Only the first child decides; with no children the box never forces a split.
		/// </summary>
		public override bool ForceToSplit(float maxHeight)
		{
			foreach (LayoutBox2 child in Children)
			{
				return child.ForceToSplit(maxHeight);
			}
			return false;
		}

		private SizeF GetMaxSize()
		{
			SizeF left = SizeF.Empty;
			ILayoutBox container = base.Container;
			if (container != null)
			{
				left = container.ChildSize;
			}
			return left;
		}

		internal BoxStyle Style => boxStyle;

		/// <summary>
		/// Stacks children from Location.Y at x = Location.X, adding the table's vertical spacing
		/// between them when the parent is a TableBox with separate borders. availableSize is not
		/// used; each child is measured against MaxSize. The result is the furthest child edge, so
		/// it includes Location. With Location.Y 10, heights 20 and 30 and spacing 2, the children
		/// sit at 10 and 32 and the height is 62.
		/// </summary>
		protected override SizeF MeasureContent(SizeF availableSize)
		{
			float spacing = 0f;
			TableBox tableBox = Parent as TableBox;
			if (tableBox != null)
			{
				TableSpacing tableSpacing = tableBox.Spacing;
				if (tableSpacing.SeparateBorders)
				{
					tableSpacing = tableBox.Spacing;
					spacing = tableSpacing.VerticalSpacing;
				}
			}
			float top = Location.Y;
			foreach (LayoutBox2 child in Children)
			{
				SizeF size = child.Measure(MaxSize);
				PointF location = Location;
				child.Location = new PointF(location.X, top);
				top += size.Height + spacing;
			}
			float height = 0f;
			float width = 0f;
			foreach (LayoutBox2 child2 in Children)
			{
				PointF location = child2.Location;
				height = Math.Max(location.Y + child2.Size.Height, height);
				location = child2.Location;
				width = Math.Max(location.X + child2.Size.Width, width);
			}
			return new SizeF(width, height);
		}

		public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
		{
			// Boxes with no layout status yet, or whose layout is already complete, are not drawn.
			if (content.CurrentBoxStatus.Status == BoxLayoutStatus.Complete || content.CurrentBoxStatus.Status == default(BoxLayoutStatus))
			{
				return;
			}
			LayoutBox status = content.CurrentBoxStatus;
			RectangleF rectangleF = new RectangleF(Location, Size);
			context.Canvas.PushState();
			// Translating by Location lets the background and the children draw in coordinates
			// relative to this box.
			context.Canvas.Transform = MatrixEx.Translate(context.Canvas.Transform, rectangleF.Location.X, rectangleF.Location.Y, MatrixOrderEx.Prepend);
			if (base.Content != null && base.Content.Element != null)
			{
				Color color = Color.Transparent;
				ICssValueBase value = ComputedStyle().GetPropertyCssValue("background-color");
				if (value != null)
				{
					color = BlockBox.ParseColor(value);
				}
				// Color.Transparent has alpha 0, so any background with a nonzero alpha is
				// painted; the rectangle is moved to the origin because the canvas is already
				// translated.
				if (color.A != Color.Transparent.A)
				{
					rectangleF.Location = PointF.Empty;
					using (BrushEx brush = context.Canvas.CreateSolidBrush(color))
					{
						context.Canvas.FillRectangle(brush, rectangleF);
					}
				}
			}
			// statusIndex walks status.Children in step with the drawable children. Each child
			// that implements IPageBreakSettings, has sorted children and still has a status entry
			// gets the next entry. The parent status is then restored for the next child. Other
			// children are not drawn here.
			int statusIndex = 0;
			for (int i = 0; i < SortedChildren.Count; i++)
			{
				if (SortedChildren[i] is IPageBreakSettings child && child.SortedChildren.Count > 0 && status.HasChildren && status.Children.Count > statusIndex)
				{
					content.CurrentBoxStatus = content.CurrentBoxStatus.Children[statusIndex];
					((LayoutBox2)child).Draw(context, content);
					statusIndex++;
					content.CurrentBoxStatus = status;
				}
			}
			context.Canvas.PopState();
		}

		/// <summary>
		/// children is assigned before enumerating, so the Children.Add calls below re-enter this
		/// method and return at once instead of recursing. Boxes of any type not in the list are
		/// dropped.
		/// </summary>
		protected virtual void BuildChildren()
		{
			if (children != null)
			{
				return;
			}
			children = new List<LayoutBox2>();
			if (base.Content.Element.FirstChild == null)
			{
				return;
			}
			BoxEnumerator enumerator = BoxEnumerator.Create(base.Content.Element.FirstChild, this, false, Context);
			while (enumerator.MoveNext())
			{
				LayoutBox2 current = enumerator.Current;
				if (current is PageFlowBox || current is FlowBox || current is SectionBox || current is ParagraphBox || current is DomChildrenBox || current is InlineBox || current is TableCell2 || current is InlineLayout || current is TableBox)
				{
					Children.Add(current);
				}
			}
		}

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
