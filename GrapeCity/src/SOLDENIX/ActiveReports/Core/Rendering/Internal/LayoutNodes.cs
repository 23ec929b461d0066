/*
 * Defines the node types of a finished report layout. LayoutTree owns the report context and
 * collects pages through SetPages, and callers read those pages back by index. LayoutAreaBase
 * gives each area fixed defaults: one-by-one spans, not interactive, and first and last in both
 * directions. GridLayout3 and CellCollection2 get their children only from an array passed to
 * SetCells, so SetCells has to run before their children are read. GridLayout3 walks its row-major
 * array and wraps each filled slot in a GridCell3 on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Base for areas whose only state is bounds and a parent. Every other member returns a fixed
	/// value.
	/// </summary>
	internal abstract class LayoutAreaBase : IBoundedContent, ILayoutArea, ISpannedContent
	{
		private Rect<int> _bounds;
		private ILayoutArea _parent;

		public abstract IReadOnlyList<ILayoutArea> Children { get; }

		public LayoutAreaBase(Rect<int> bounds, ILayoutArea parent)
		{
			Bounds = bounds;
			Parent = parent;
		}

		/// <summary>
		/// An area serves as its own one-by-one spanned cell, which lets GridLayout3.NewCell use a
		/// bounded area directly without wrapping it.
		/// </summary>
		ILayoutArea ISpannedContent.Content => this;

		int ISpannedContent.RowSpan => 1;

		int ISpannedContent.ColSpan => 1;

		public Rect<int> Bounds
		{
			get => _bounds;
			private set => _bounds = value;
		}

		public bool IsInteractive => false;

		public float Left => Bounds.Left;

		public float Top => Bounds.Top;

		public float Width => Bounds.Width;

		public float Height => Bounds.Height;

		public IContentRange ContentRange => SimpleContentRange2.Null;

		/// <summary>
		/// These four flags say the area is never split: it is the first and last fragment both
		/// horizontally and vertically.
		/// </summary>
		public bool IsFirstHorizontally => true;

		public bool IsLastHorizontally => true;

		public bool IsFirstVertically => true;

		public bool IsLastVertically => true;

		/// <summary>
		/// Follows the parent chain until an override supplies the page (as LayoutSectionArea does)
		/// or a null parent ends the walk with null.
		/// </summary>
		public virtual ILayoutPage Page
		{
			get
			{
				if (Parent == null)
					return null;
				return Parent.Page;
			}
		}

		public ILayoutArea Parent
		{
			get => _parent;
			private set => _parent = value;
		}

		public string Name => string.Empty;

		public IReportItem ReportItem => null;

		public IList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea> InteractivityAreas => null;
	}

	/// <summary>
	/// Represents the whole layout tree.
	/// </summary>
	internal sealed class LayoutTree : ILayoutTree, IDisposable
	{
		// A collection of pages in the final report.
		private readonly SynchronizedList<ILayoutPage> _pageCollection;

		private ReportContext2 _state;

		/// <summary>
		/// The master report.
		/// </summary>
		private IReport _rootReport;

		/// <summary>
		/// Metadata of the report.
		/// </summary>
		private IMetadataDictionary _metadata;

		/// <summary>
		/// Messages collected during expression evaluation.
		/// </summary>
		private string _evaluationMessage;

		/// <summary>
		/// Initializes a new instance of the <see cref="LayoutTree"/> class.
		/// </summary>
		/// <param name="state">The <see cref="ReportContext2"/> instance.</param>
		/// <param name="evaluationMessage">Messages collected during expression evaluation.</param>
		public LayoutTree(ReportContext2 state, string evaluationMessage)
		{
			// The report and metadata are read from state once, here, so state must not be null.
			this.State = state;
			MasterReport = state.Report;
			MetadataDictionary = state.Metadata;

			_pageCollection = new SynchronizedList<ILayoutPage>(this);
			EvaluationMessage = evaluationMessage;
		}

		/// <summary>
		/// Each page is added before the callback sees it. The callback gets a zero-based index, so
		/// page number 3 is reported as index 2. A false return stops reading the sequence, and any
		/// later pages are never added. With a null callback every page is added.
		/// </summary>
		public void SetPages(
			ITargetDevice device,
			IEnumerable<ILayoutPage> pages,
			LayoutNotificationCallback callback)
		{
			foreach (var page in pages)
			{
				_pageCollection.Add(page);

				if (callback == null) continue;

				// Returns whether the processing should continue.
				if (!callback(new LayoutState(this, device, page.PageNumber - 1)))
					return; // stop
			}
		}

		/// <summary>
		/// The tree owns the report context and disposes it with itself.
		/// </summary>
		public void Dispose()
		{
			State.Dispose();
		}

		public ReportContext2 State
		{
			get => _state;
			private set => _state = value;
		}

		public IReport MasterReport
		{
			get => _rootReport;
			private set => _rootReport = value;
		}

		public ILayoutPage this[int index]
		{
			get
			{
				// An out-of-range index gives null instead of throwing. With 5 pages, both -1 and
				// 5 return null.
				if (index < 0 || index >= PageCount)
					return null;
				else
					return _pageCollection[index];
			}
		}

		public IEnumerable<ILayoutPage> Pages => _pageCollection;

		public int PageCount => _pageCollection.Count;

		public IMetadataDictionary MetadataDictionary
		{
			get { return _metadata; }
			private set { _metadata = value; }
		}

		public string EvaluationMessage
		{
			get { return _evaluationMessage; }
			private set { _evaluationMessage = value; }
		}
	}

	/// <summary>
	/// Grid area whose cells come from a flat row-major array set by SetCells. Its child list is
	/// the filled cells, enumerated lazily.
	/// </summary>
	internal sealed class GridLayout3 : LayoutArea, IGrid, ISpanCellMethodResolver, IItemCollection<ILayoutArea>, IGridColumns
	{
		private ISpannedContent[] _cells;
		private int _rows;
		private int _columns;
		private readonly IReadOnlyList<int> _columnWidths;
		private IContentRange _contentRange;

		/// <summary>
		/// A one-by-one cell whose content is a bounded area is returned as that area. Any other
		/// one-by-one content is wrapped in SingleCell. Other spans use SpanCell, so (area, 2, 1)
		/// becomes a two-row SpanCell.
		/// </summary>
		public static ISpannedContent NewCell(ILayoutArea content, int rowSpan, int columnSpan)
		{
			return rowSpan == 1 && columnSpan == 1
				? (ISpannedContent)(content as IBoundedContent) ?? new SingleCell(content)
				: new SpanCell(content, rowSpan, columnSpan);
		}

		public GridLayout3(Rect<int> bounds, ILayoutArea parent, int rows, int columns, Arrangement2 arrangement, int[] columnWidths) : base(bounds, parent, arrangement)
		{
			this.Rows = rows;
			this.Columns = columns;
			// Array.AsReadOnly wraps the caller's array without copying it, and it throws on null.
			_columnWidths = Array.AsReadOnly(columnWidths);
		}

		public int Rows
		{
			get { return _rows; }
			private set { _rows = value; }
		}

		public int Columns
		{
			get { return _columns; }
			private set { _columns = value; }
		}

		public IReadOnlyList<int> ColumnWidths
		{
			get { return _columnWidths; }
		}

		public IGridCell GetCellAt(int rowIndex, int columnIndex)
		{
			// Row-major position with no bounds check. With 3 columns, row 1 and column 2 map to
			// slot 5. The array must hold at least Rows times Columns entries.
			var i = rowIndex * Columns + columnIndex;
			var cell = _cells[i];

			if (cell == null || cell.Content == null)
			{
				return null;
			}

			if (cell is GridCell3 gridCell)
			{
				return gridCell;
			}

			// Builds a new GridCell3 on every call, with bounds taken from the content. Spans are
			// passed column first to match the GridCell3 constructor. Equality compares spans and
			// content, so repeated calls return equal but distinct cells.
			return new GridCell3(LayoutAreaExtensions2.Bounds(cell.Content), this, cell.Content, cell.ColSpan, cell.RowSpan);
		}

		public override IContentRange ContentRange
		{
			get { return _contentRange; }
			set { _contentRange = value; }
		}

		/// <summary>
		/// The grid is its own child list, so every read walks the cells again.
		/// </summary>
		public override IReadOnlyList<ILayoutArea> Children => this;

		/// <summary>
		/// Children can be supplied only through SetCells.
		/// </summary>
		internal override void SetChildren<T>(IEnumerable<T> children)
		{
			throw new NotSupportedException();
		}

		public void SetCells(ISpannedContent[] cells)
		{
			_cells = cells;
		}

		public SpanCellResolveMethod SpanResolveMethod => SpanCellResolveMethod.NullCell;

		/// <summary>
		/// Walks rows top to bottom and columns left to right, skipping empty slots.
		/// </summary>
		private IEnumerable<ILayoutArea> GetChildrenCells()
		{
			for (int h = 0; h < Rows; h++)
			{
				for (int w = 0; w < Columns; w++)
				{
					if (this.GetCellAt(h, w) is ILayoutArea cell)
					{
						yield return cell;
					}
				}
			}
		}

		public IEnumerator<ILayoutArea> GetEnumerator()
		{
			return GetChildrenCells().GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Count and the indexer each re-walk the whole grid. An index past the end gives null. A
		/// negative index makes Skip return every cell, so it yields the first one.
		/// </summary>
		public int Count => GetChildrenCells().Count();

		public ILayoutArea this[int index] => GetChildrenCells().Skip(index).FirstOrDefault();

		/// <summary>
		/// Wrapper for one-by-one content that is not itself a bounded area.
		/// </summary>
		private class SingleCell : ISpannedContent
		{
			public SingleCell(ILayoutArea content)
			{
				Content = content;
			}

			public ILayoutArea Content { get; private set; }

			public int RowSpan => 1;

			public int ColSpan => 1;
		}

		private class SpanCell : ISpannedContent
		{
			public SpanCell(ILayoutArea content, int rowSpan, int columnSpan)
			{
				Content = content;
				RowSpan = rowSpan;
				ColSpan = columnSpan;
			}

			public ILayoutArea Content { get; private set; }

			public int RowSpan { get; private set; }

			public int ColSpan { get; private set; }
		}
	}

	/// <summary>
	/// Flat cell container whose children are the entries of the SetCells array that are layout
	/// areas. Null entries and wrapper cells are left out.
	/// </summary>
	internal sealed class CellCollection2 : LayoutArea, IItemCollection<ILayoutArea>
	{
		private ISpannedContent[] _cells;
		private IContentRange _contentRange;

		public CellCollection2(Rect<int> bounds, ILayoutArea parent, Arrangement2 arrangement)
			: base(bounds, parent, arrangement)
		{
		}

		/// <summary>
		/// Filters the array again on every call.
		/// </summary>
		public int Count => _cells.OfType<ILayoutArea>().Count();

		/// <summary>
		/// The indexer follows the filtered enumeration, so its positions match Count and the
		/// generic enumerator.
		/// </summary>
		public ILayoutArea this[int index] => _cells.OfType<ILayoutArea>().ElementAt(index);

		public IEnumerator<ILayoutArea> GetEnumerator()
		{
			return _cells.OfType<ILayoutArea>().GetEnumerator();
		}

		/// <summary>
		/// The non-generic enumerator returns the raw array, including null and non-area entries,
		/// unlike the generic one.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _cells.GetEnumerator();
		}

		public override IContentRange ContentRange
		{
			get { return _contentRange; }
			set { _contentRange = value; }
		}

		public override IReadOnlyList<ILayoutArea> Children => this;

		override internal void SetChildren<T>(IEnumerable<T> children)
		{
			throw new NotSupportedException();
		}

		public void SetCells(ISpannedContent[] cells)
		{
			_cells = cells;
		}
	}

	/// <summary>
	/// Stores any spanned content but exposes only the entries that are areas.
	/// </summary>
	internal class CellList : IEnumerable<ILayoutArea>
	{
		// List of cells.
		private IList<ISpannedContent> _items;

		public CellList()
		{
			_items = new List<ISpannedContent>();
		}

		/// <summary>
		/// Indexes the unfiltered list and gives null for a non-area entry. With items [SpanCell,
		/// area], this[1] is the area, while enumeration yields the area first.
		/// </summary>
		public ILayoutArea this[int index] => _items[index] as ILayoutArea;

		public void Add(ISpannedContent item)
		{
			_items.Add(item);
		}

		public IEnumerator<ILayoutArea> GetEnumerator()
		{
			return _items.OfType<ILayoutArea>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	/// <summary>
	/// Represents a grid cell.
	/// </summary>
	internal sealed class GridCell3 : LayoutAreaBase, IGridCell, IItemCollection<ILayoutArea>
	{
		// The spans define how many cells the item consumes.
		private readonly int _rowSpan;
		private readonly int _columnSpan;
		private readonly ILayoutArea _content;

		/// <summary>
		/// Spans are taken column first, then row.
		/// </summary>
		public GridCell3(Rect<int> bounds, ILayoutArea parent, ILayoutArea content, int columnSpan, int rowSpan) : this(bounds, parent, columnSpan, rowSpan)
		{
			_content = content;
		}

		public GridCell3(Rect<int> bounds, ILayoutArea parent, int columnSpan, int rowSpan) : base(bounds, parent)
		{
			_rowSpan = rowSpan;
			_columnSpan = columnSpan;
		}

		public int RowSpan => _rowSpan;

		public override IReadOnlyList<ILayoutArea> Children => this;

		public int ColumnSpan => _columnSpan;

		public ILayoutArea Content => _content;

		/// <summary>
		/// Builds a new borders object from the content on each read, and gives null when the cell
		/// is empty.
		/// </summary>
		public IBorders EffectiveBorders => _content == null ? null : new LayoutBorders(_content);

		public IEnumerator<ILayoutArea> GetEnumerator()
		{
			if (_content != null)
			{
				yield return _content;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// A cell holds at most one child, its content.
		/// </summary>
		public int Count => _content != null ? 1 : 0;

		public ILayoutArea this[int index]
		{
			get
			{
				// Index 0 is valid only when there is content. An empty cell rejects every index.
				if (index < 0 || index >= (_content != null ? 1 : 0))
				{
					throw new ArgumentOutOfRangeException(nameof(index));
				}

				return _content;
			}
		}

		/// <summary>
		/// Equality uses spans and content only. Bounds and parent are ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is GridCell3 cell)
			{
				return (object.Equals(cell.RowSpan, this.RowSpan) &&
				object.Equals(cell.ColumnSpan, this.ColumnSpan) && object.Equals(cell.Content, this.Content));
			}

			return false;
		}

		public override int GetHashCode()
		{
			// With content, the hash combines spans and content by XOR, matching Equals. Without
			// content it uses the inherited object hash.
			if (_content != null)
				return RowSpan.GetHashCode() ^ ColumnSpan.GetHashCode() ^ Content.GetHashCode();
			else
				return base.GetHashCode();
		}
	}
}
