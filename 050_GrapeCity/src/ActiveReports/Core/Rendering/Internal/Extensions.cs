/*
 * Builds the sized layout items and layout areas used in page rendering. Each item carries
 * first/last arrangement flags, which ArrangementHelper builds and splits for one axis or both.
 * SizedItem holds a fixed size and arrangement; containers, wrappers, empty items and StripeGrid
 * derive from it, and StripeGrid turns column stripe results into GridCell values. TextLayoutArea
 * and LayoutAreaBase keep the arrangement and a single-line flag in a two-byte LayoutFlags struct.
 * Their factory methods pick an interactive subclass when the owning report item is interactive,
 * and a hidden area still counts as visible while any child is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;



namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Direction = GrapeCity.ActiveReports.Layout.Direction;


	/// <summary>
	/// Converts between Arrangement, which holds first/last for one axis, and Arrangement2, which
	/// holds first/last for both vertical and horizontal axes.
	/// </summary>
	internal static class ArrangementHelper
	{

		

		/// <summary>
		/// For example, (true, false) gives Arrangement.First and (false, false) gives
		/// Arrangement.None.
		/// </summary>
		public static Arrangement CreateArrangement(bool first, bool last)
		{
			return (Arrangement)((first ? Arrangement.First : Arrangement.None) | (last ? Arrangement.Last : Arrangement.None));
		}

		

		
		/// <summary>
		/// The vertical argument supplies VFirst/VLast and the horizontal argument supplies
		/// HFirst/HLast; for example, vertical First|Last with horizontal None gives VFirst|VLast.
		/// </summary>
		public static Arrangement2 CombineArrangements(Arrangement vertical, Arrangement horizontal)
		{
			return CreateArrangement(
				(vertical & Arrangement.First) == Arrangement.First, (horizontal & Arrangement.First) == Arrangement.First,
				(vertical & Arrangement.Last) == Arrangement.Last, (horizontal & Arrangement.Last) == Arrangement.Last);
		}

		/// <summary>
		/// The parameters are ordered vFirst, hFirst, vLast, hLast, so callers passing positional
		/// booleans must keep that interleaved order or the axes get swapped.
		/// </summary>
		public static Arrangement2 CreateArrangement(bool vFirst, bool hFirst, bool vLast, bool hLast)
		{
			return (Arrangement2)((vFirst ? Arrangement2.VFirst : Arrangement2.None) | (vLast ? Arrangement2.VLast : Arrangement2.None)
                | (hFirst ? Arrangement2.HFirst : Arrangement2.None) | (hLast ? Arrangement2.HLast : Arrangement2.None));
		}

		/// <summary>
		/// Keeps only the vertical bits; for example, VLast|HFirst gives Arrangement.Last.
		/// </summary>
		public static Arrangement ExtractVertical(Arrangement2 arrangement2)
		{
			return CreateArrangement((arrangement2 & Arrangement2.VFirst) == Arrangement2.VFirst, (arrangement2 & Arrangement2.VLast) == Arrangement2.VLast);
		}
	}

	


	/// <summary>
	/// Container whose children each carry their own offset inside it, paired as PositionedContent.
	/// </summary>
	internal sealed class PositionedContainer : SizedItem, ILayoutContainer, ILayoutItem
	{
		
		
		public IEnumerable<PositionedContent> Items { get; private set; }

	
		/// <summary>
		/// Re-projects Items on every enumeration, in the same order as Items.
		/// </summary>
		public IEnumerable<ILayoutItem> Content => Items.Select(a => a.Content);

		public PositionedContainer(object item, int width, int height, Arrangement2 arrangement, IEnumerable<PositionedContent> content)
			: base(item, width, height, arrangement)
		{
			Items = content;
		}

		public override string ToString()
		{
			return string.Format("cf {0} [{1}]", base.ToString(), string.Join(", ", Items.Select(a => a.ToString()).ToArray()));
		}
	}

	


	/// <summary>
	/// Pairs a child layout item with its top-left offset inside a PositionedContainer.
	/// </summary>
	internal struct PositionedContent
	{
		
		public readonly Point<int> Position;
		
		public readonly ILayoutItem Content;

		
		

		

		public PositionedContent(int left, int top, ILayoutItem content)
			: this(new Point<int>(left, top), content)
		{
		}

		public PositionedContent(Point<int> position, ILayoutItem content)
		{
			Position = position;
			Content = content;
		}

		public override string ToString()
		{
			// Prints the position, then the content size, then the content; for example, "cfi
			// {10x20}:{30x40} [...]".
			return string.Format("cfi {0}:{1} [{2}]", string.Format("{{{0}x{1}}}", Position.X, Position.Y), string.Format("{{{0}x{1}}}", Content.Width, Content.Height), Content);
		}
	}

	


	/// <summary>
	/// Base layout item whose size and arrangement are fixed in the constructor; only Item has a
	/// setter, and that setter is private.
	/// </summary>
	internal class SizedItem : ILayoutItem
	{
		private readonly Arrangement2 next;

		private readonly Size<int> size;

		private object item;


		public SizedItem(object item, int width, int height, Arrangement2 arrangement = Arrangement2.None)
		{
			Item = item;
			size = new Size<int>(width, height);
			next = arrangement;
		}

		public object Item
		{
			get => item;

			private set => item = value;
		}
		public int Width => size.Width;

		public int Height => size.Height;

		public Size<int> Size => size;

		public Arrangement2 Arrangement => next;

		public override string ToString()
		{
			return string.Format("{{{0}x{1}}}", Width, Height);
		}
	}

	


	/// <summary>
	/// Container whose children are laid out along Direction; its own arrangement is always None.
	/// </summary>
	internal sealed class DirectionalComposite : SizedItem, ILayoutContainer, ILayoutItem
	{

		
		public Direction Direction { get; private set; }

		
		public IEnumerable<ILayoutItem> Content { get; }

		

		public DirectionalComposite(Direction direction, int width, int height, IEnumerable<ILayoutItem> content)
			: this(direction, null, width, height, content)
		{
		}

		public DirectionalComposite(Direction direction, object item, int width, int height, IEnumerable<ILayoutItem> content)
			: base(item, width, height, Arrangement2.None)
		{
			Direction = direction;
			Content = content;
		}

		public override string ToString()
		{
			return string.Format("composite {0} [{1}]", base.ToString(), string.Join(", ", Content.Select(a => a.ToString()).ToArray()));
		}
	}

	


	internal sealed class EmptyItem : SizedItem
	{

		/// <summary>
		/// Chains to the object constructor with null, so Instance is a 0x0 item with no payload.
		/// </summary>
		private EmptyItem() : this(null)
		{
		}

		public static EmptyItem New(int w, int h)
		{
			return new EmptyItem(w, h);
		}

		/// <summary>
		/// The literal 0 converts implicitly to Arrangement2, so this is the same as passing
		/// Arrangement2.None.
		/// </summary>
		private EmptyItem(int width, int height) : base(null, width, height, 0)
		{
		}

		
		public EmptyItem(object item) : base(item, 0, 0, Arrangement2.None)
		{
		}

		/// <summary>
		/// Shared 0x0 empty item; GridCell.Empty uses it as the content of hole cells.
		/// </summary>
		public static readonly ILayoutItem Instance = new EmptyItem();



	}

	


	/// <summary>
	/// Sized item with an explicit arrangement; instances come only from New because the
	/// constructor is private.
	/// </summary>
	internal sealed class ArrangedItem : SizedItem
	{
		private ArrangedItem(object item, int width, int height, Arrangement2 arrangement) : base(item, width, height, arrangement)
		{
		}

		
		public static ArrangedItem New(object item, int w, int h, Arrangement2 arrangement = Arrangement2.None)
		{
			return new ArrangedItem(item, w, h, arrangement);
		}
	}

	

	
	/// <summary>
	/// Attaches arrangement flags to an existing item without copying it; size is taken from the
	/// content, so content must not be null, and Item stays null.
	/// </summary>
	internal sealed class ArrangedWrapper : SizedItem, ILayoutWrapper, ILayoutItem
	{
		
		public ILayoutItem Content { get; private set; }

		public ArrangedWrapper(Arrangement2 arrangement, ILayoutItem content) : base(null, content.Width, content.Height, arrangement)
		{
			Content = content;
		}

	}

	


	/// <summary>
	/// Wraps content with Arrangement2.All, whatever the content's own flags; the wrapper's size is
	/// given separately and may differ from the content's.
	/// </summary>
	internal sealed class FullyArrangedContent : SizedItem, ILayoutWrapper, ILayoutItem
	{
		
		public ILayoutItem Content { get; private set; }

		public FullyArrangedContent(object item, int width, int height, ILayoutItem content) : base(item, width, height, Arrangement2.All)
		{
			Content = content;
		}
	}

	


	/// <summary>
	/// Grid built from column stripes: columns[col].Cells[row] holds the cell, and the heights
	/// array holds one entry per row.
	/// </summary>
	internal sealed class StripeGrid : SizedItem
	{
		private readonly IList<LayoutHelpers.StripeLayoutResult<ILayoutItem>> columns;
		private readonly int[] heights;
		/// <summary>
		/// Optional map from row index to the report section that row belongs to; it may be null.
		/// </summary>
		private readonly IDictionary<int, ISectionRegion> reportSections;

		

		

		
		public int[] Heights => heights;

		
		public IList<LayoutHelpers.StripeLayoutResult<ILayoutItem>> Columns => columns;

		public int RowCount => heights.Length;

		public StripeGrid(object item, int width, int height, IList<LayoutHelpers.StripeLayoutResult<ILayoutItem>> columns, int[] heights, IDictionary<int, ISectionRegion> reportSections = null)
			: base(item, width, height)
		{
			this.columns = columns;
			this.heights = heights;
			this.reportSections = reportSections;
		}

		

		/// <summary>
		/// Lazily yields one GridCell per column, including GridCell.Empty for holes, so the count
		/// always equals the column count.
		/// </summary>
		public IEnumerable<GridCell> GetCells(int row)
		{
			for (int col = 0; col < columns.Count; col++)
				yield return GetCell(row, col);

		}

		/// <summary>
		/// Looks up the column first, then the row. A hole returns the shared Empty cell, and spans
		/// are clipped so they never run past the grid's last row or column.
		/// </summary>
		public GridCell GetCell(int row, int col)
		{
			var cell = columns[col].Cells[row];

			if (cell.IsHole())
				return GridCell.Empty;

			// For example, with 5 rows, row 3 and RowSpan 4, the span becomes Math.Min(4, 2) = 2.
			var rs = Math.Min(cell.RowSpan, heights.Length - row);
			var cs = Math.Min(cell.ColSpan, columns.Count - col);
			
			// The cell's ArrangementPrev is used as the vertical part and its Arrangement as the
			// horizontal part.
			var arrangement = ArrangementHelper.CombineArrangements(cell.ArrangementPrev, cell.Arrangement);

			// With no flags the body is returned unwrapped; otherwise an ArrangedWrapper carries
			// the flags alongside the body.
			ILayoutItem r =
				arrangement == 0 ? r = cell.Body : r = new ArrangedWrapper(arrangement, cell.Body);

			return new GridCell(rs, cs, r);
		}

		/// <summary>
		/// Returns null both when there is no section map and when the row has no entry.
		/// </summary>
		public ISectionRegion GetRowSection(int rowIndex)
		{
			if (reportSections == null) return null;
			return !reportSections.TryGetValue(rowIndex, out var section) ? null : section;
		}
	}

	/// <summary>
	/// One resolved grid cell with its clipped spans and content, as returned by
	/// StripeGrid.GetCell.
	/// </summary>
	internal sealed class GridCell
	{
		public readonly int RowSpan;
		public readonly int ColSpan;
		public readonly ILayoutItem CellContent;

		public GridCell(int rowSpan, int colSpan, ILayoutItem cellContent)
		{
			RowSpan = rowSpan;
			ColSpan = colSpan;
			CellContent = cellContent;
		}

		public static GridCell Empty => __empty;
		private static readonly GridCell __empty = new GridCell(1, 1, EmptyItem.Instance);
		/// <summary>
		/// Uses reference equality with the shared instance, so a separately built 1x1 cell of
		/// EmptyItem.Instance is not IsEmpty.
		/// </summary>
		public bool IsEmpty => this == __empty;
	}

	
	

	/// <summary>
	/// Layout area for a range of text from its owner; the area is placed at the origin, has no
	/// parent, and has no children.
	/// </summary>
	internal class TextLayoutArea : LayoutAreaBase, ITextContentRange, Extensibility.Layout.IContentRange
	{
		private readonly int[] rangeData; // optional: start pos, end pos, horizontal offset, width

		
		
		private IReportItem reportItem;

		
		/// <summary>
		/// Backing field for ScaleX, copied from the source range.
		/// </summary>
		private float horizontalScale;

		
		/// <summary>
		/// Returns InteractiveTextArea when the content's owner is interactive, so callers get
		/// InteractivityAreas without checking themselves.
		/// </summary>
		public static TextLayoutArea New(int width, int height, Arrangement2 arrangement,
			ITextContentRange content)
		{
			return ReportItemExtensions2.IsInteractive(content.Owner)
				? new InteractiveTextArea(width, height, arrangement, content)
				: new TextLayoutArea(width, height, arrangement, content);
		}

		protected TextLayoutArea(int width, int height, Arrangement2 arrangement, ITextContentRange content) 
			: base(new Rect<int>(Point<int>.Origin, new Size<int>(width, height)), null, arrangement)
		{
			// When the range uses default values (same width, offset 0, start 0, negative end),
			// rangeData stays null and the accessors below return 0, -1, 0 and Bounds.Width.
			Owner = content.Owner;
			IsSingleLine = content.IsSingleLine;
			// keep the offset if the width, offset and index range are not the defaults
			if (width != content.Width || content.HorizontalOffset != 0 || content.StartPosition != 0 || content.EndPosition >= 0)
				rangeData = new[] {content.StartPosition, content.EndPosition, content.HorizontalOffset, content.Width};

			
			ScaleX = content.ScaleX;
		}

		public override string ToString()
		{
			return string.Format("Text '{0}, {1}'", Text, base.ToString());
		}

		/// <summary>
		/// Copies this area into the same subclass with the same size, arrangement, range and
		/// scale, then replaces the owner. An interactive copy starts with a new, empty
		/// InteractivityAreas list.
		/// </summary>
		public TextLayoutArea Fork(ITextItem item)
		{
			ILayoutItem a = this;

			var b = this is InteractiveTextArea ? new InteractiveTextArea(a.Width, a.Height, Arrangement, this) : new TextLayoutArea(a.Width, a.Height, Arrangement, this);

			b.Owner = item;

			return b;
		}

		public IReportItem Owner
		{
			get => reportItem;
			private set => reportItem = value;
		}

		/// <summary>
		/// These read the values stored by the constructor and fall back to 0, -1 and 0 when
		/// rangeData is null.
		/// </summary>
		public int StartPosition => rangeData == null ? 0 : rangeData[0];

		public int EndPosition => rangeData == null ? -1 : rangeData[1];

		public int HorizontalOffset => rangeData == null ? 0 : rangeData[2];

		

		/// <summary>
		/// Kept in byte Data1 of flags, because Data0 holds the arrangement.
		/// </summary>
		public bool IsSingleLine
		{
			get => flags.Data1 == 1;
			private set => flags.Data1 = (byte)(value ? 1 : 0);
		}

		
		public float ScaleX
		{
			get => horizontalScale;
			private set => horizontalScale = value;
		}

		/// <inheritdoc />
		public virtual string Text => TextContentRange.GetText((ITextContentRange)this);

		/// <inheritdoc />
		int ITextContentRange.Width => rangeData != null ? rangeData[3] : Bounds.Width;

		/// <inheritdoc />
		int ITextContentRange.Height => Bounds.Height;

		/// <inheritdoc />
		public override Extensibility.Layout.IContentRange ContentRange
		{
			// The area is its own content range, so the setter ignores any value assigned to it.
			get => this;
			set
			{ }
		}

		/// <summary>
		/// Text areas never have children, and Arrange throws instead of accepting any.
		/// </summary>
		public override IReadOnlyList<ILayoutArea> Children => ItemCollectionExtensions.Empty<ILayoutArea>();

		internal override void Arrange<T>(IEnumerable<T> list)
		{
			throw new System.NotSupportedException();
		}

		private class InteractiveTextArea : TextLayoutArea
		{
			private readonly IList<InteractiveArea> interactivityAreas;
			
			public InteractiveTextArea(int width, int height, Arrangement2 arrangement, ITextContentRange content): base(width, height, arrangement, content)
			{
				interactivityAreas = new List<InteractiveArea>();
			}

			public override bool IsInteractive => true;

			public override IList<InteractiveArea> InteractivityAreas => interactivityAreas;
		}
	}
}

namespace GrapeCity.ActiveReports.Layout
{
	public static class LayersUtils
	{
		/// <summary>
		/// An item is visible when its device mask and the render mask share at least one bit; for
		/// example, masks 0b011 and 0b010 match.
		/// </summary>
		public static bool IsVisible(TargetDeviceKind itemDevice, TargetDeviceKind renderDevice)
		{
			return (itemDevice & renderDevice) != 0;
		}
	}
}

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	
	/// <summary>
	/// Base layout area: bounds, parent and flags, with content and children supplied by
	/// subclasses.
	/// </summary>
	internal abstract class LayoutAreaBase : ILayoutAreaCollapsible, ILayoutArea, ICellArea, ICellSpan, ILayoutItem
	{
		protected LayoutAreaBase.LayoutFlags flags;
		private Rect<int> bounds;
		private ILayoutArea parent;

		public abstract Extensibility.Layout.IContentRange ContentRange { get; set; }
		
		public abstract IReadOnlyList<ILayoutArea> Children { get; }
		

		internal abstract void Arrange<T>(IEnumerable<T> list) where T : ILayoutArea;
		
		/// <summary>
		/// Null content or a non-interactive owner gives NonInteractiveArea; otherwise it gives
		/// InteractiveLayoutArea. ContentRange is set after construction through the initializer.
		/// </summary>
		public static LayoutAreaBase New(Rect<int> bounds, Extensibility.Layout.IContentRange content, 
			ILayoutArea parent, Arrangement2 arrangement)
		{
			return content != null && ReportItemExtensions2.IsInteractive(content.Owner)
				? new InteractiveLayoutArea(bounds, parent, arrangement) { ContentRange = content }
				: (LayoutAreaBase) new NonInteractiveArea(bounds, parent, arrangement) { ContentRange = content };
		}

		protected LayoutAreaBase(Rect<int> bounds, ILayoutArea parent, Arrangement2 arrangement)
		{
			Arrangement = arrangement;
			Bounds = bounds;
			Parent = parent;
		}
		
		/// <summary>
		/// As a grid cell, every area spans exactly one row and one column and is its own content.
		/// </summary>
		ILayoutArea ICellSpan.Content => this;
		int ICellSpan.RowSpan => 1;
		

		int ICellSpan.ColSpan => 1;

		

		/// <summary>
		/// Item is the owner of ContentRange, and it is null when there is no content range.
		/// </summary>
		object ILayoutItem.Item => ReportItem;

		int ILayoutItem.Width => Bounds.Width;

		int ILayoutItem.Height => Bounds.Height;

		Size<int> ILayoutItem.Size => Bounds.Size;

		/// <summary>
		/// Stored as one byte in flags.Data0, next to IsSingleLine in Data1.
		/// </summary>
		public Arrangement2 Arrangement
		{
			get => (Arrangement2)flags.Data0;
			set => flags.Data0 = (byte)value;
		}

		public Rect<int> Bounds
		{
			get => bounds;
			private set => bounds = value;
		}

		public float Left => Bounds.Left;

		public float Top => Bounds.Top;

		public float Width => Bounds.Width;

		public float Height => Bounds.Height;

		/// <summary>
		/// The Location and Size setters each rebuild Bounds, keeping the other half unchanged.
		/// </summary>
		public Point<int> Location
		{
			get => Bounds.Location;
			set => Bounds = new Rect<int>(value, Bounds.Size);
		}

		public Size<int> Size
		{
			get => Bounds.Size;
			set => Bounds = new Rect<int>(Bounds.Location, value);
		}

		/// <summary>
		/// Returns an empty string when there is no report item or its name is null.
		/// </summary>
		public string Name => ReportItem?.Name ?? "";

		public Extensibility.Rendering.Components.IReportItem ReportItem
		{
			get { return ContentRange?.Owner; }
		}

		public ILayoutArea Parent
		{
			get => parent;
			set => parent = value;
		}

		public virtual ILayoutPage Page => Parent?.Page;

		public bool IsFirstHorizontally => (Arrangement & Arrangement2.HFirst) == Arrangement2.HFirst;

		public bool IsLastHorizontally => (Arrangement & Arrangement2.HLast) == Arrangement2.HLast;

		public bool IsFirstVertically => (Arrangement & Arrangement2.VFirst) == Arrangement2.VFirst;

		public bool IsLastVertically => (Arrangement & Arrangement2.VLast) == Arrangement2.VLast;



		public virtual bool IsInteractive => false;
		public virtual IList<InteractiveArea> InteractivityAreas => null;

		/// <summary>
		/// An area without a hidden report item is visible. A hidden one is visible only if some
		/// collapsible child is visible, and that check recurses through each child's own Visible.
		/// </summary>
		public bool Visible
		{
			get
			{
				var reportItem = ReportItem;
				
				if (reportItem != null && reportItem.Hidden)
					return containsVisibleChild(this);

				return true;
			}
		}

		private static bool containsVisibleChild(ILayoutArea area)
		{
			// Children that are null, or that are not ILayoutAreaCollapsible, count as not
			// visible.
			if (area.Children == null) return false;
			return area.Children.OfType<ILayoutAreaCollapsible>().Any(a => a.Visible);
		}




		/// <summary>
		/// Area with settable content and children and no interactivity list.
		/// </summary>
		private class NonInteractiveArea : LayoutAreaBase
		{
			private IItemCollection<ILayoutArea> children;
			private Extensibility.Layout.IContentRange contentRange;

			public NonInteractiveArea(Rect<int> bounds, ILayoutArea parent, Arrangement2 arrangement): base(bounds, parent, arrangement)
			{
				children = ItemCollectionExtensions.Empty<ILayoutArea>();
			}

			public override Extensibility.Layout.IContentRange ContentRange
			{
				get => contentRange;
				set => contentRange = value;
			}

			public override IReadOnlyList<ILayoutArea> Children => children;

			/// <summary>
			/// Replaces the whole child collection rather than appending to it.
			/// </summary>
			internal override void Arrange<T>(IEnumerable<T> items)
			{
				children = items.Cast<ILayoutArea>().ToItemCollection();
			}
		}

		private class InteractiveLayoutArea : LayoutAreaBase
		{
			private IItemCollection<ILayoutArea> children;
			private IList<InteractiveArea> interactivityAreas;
			private Extensibility.Layout.IContentRange contentRange;

			public InteractiveLayoutArea(Rect<int> bounds, ILayoutArea parent, Arrangement2 arrangement): base(bounds, parent, arrangement)
			{
				children = ItemCollectionExtensions.Empty<ILayoutArea>();
			}

			public override Extensibility.Layout.IContentRange ContentRange
			{
				get => contentRange;
				set => contentRange = value;
			}

			public override bool IsInteractive => true;

			/// <summary>
			/// The list is created on first access and then reused for later reads.
			/// </summary>
			public override IList<InteractiveArea> InteractivityAreas => interactivityAreas ?? (interactivityAreas = new List<InteractiveArea>());

			public override IReadOnlyList<ILayoutArea> Children => children;

			internal override void Arrange<T>(IEnumerable<T> items)
			{
				children = items.Cast<ILayoutArea>()
					.ToItemCollection();
			}
		}

		/// <summary>
		/// Explicit layout places Data0 at byte 0 and Data1 at byte 1, so the two flags share two
		/// bytes.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		protected struct LayoutFlags
		{
			[FieldOffset(0)]
			public byte Data0;

			[FieldOffset(1)]
			public byte Data1;
		}
	}
}
