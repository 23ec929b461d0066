/*
 * Immutable grid cells used by layout: a sized leaf cell with content, a group of child cells laid
 * out along one direction, and an abstract base for spanned cells. All three implement ISpanCell,
 * so a group can hold leaves, other groups or spanned cells. Property setters are private and
 * called only from constructors. To change a value, callers use the Update methods, which build a
 * new cell with one or two values replaced and the rest copied.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Layout.GridStructs;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class SizedLayoutCell<TContent> : ISpanCell<TContent> {
		/// <summary>
		/// Content is readonly, so a new content value needs UpdateContentAndSize, which builds a
		/// copy.
		/// </summary>
		public readonly TContent Content;

		int mSize;

		public int Size {
			get => mSize;
			private set => mSize = value;
		}

		int mRowSpan;

		public int RowSpan {
			get => mRowSpan;
			private set => mRowSpan = value;
		}

		int mColSpan;

		public int ColSpan {
			get => mColSpan;
			private set => mColSpan = value;
		}

		object mItem;

		public object Item {
			get => mItem;
			private set => mItem = value;
		}

		Arrangement mArrangement;

		public Arrangement Arrangement {
			get => mArrangement;
			private set => mArrangement = value;
		}

		bool mRepeatable;

		public bool Repeatable{
			get => mRepeatable;
			private set => mRepeatable = value;
		}

		public SizedLayoutCell(TContent content, int size, int rowSpan, int colSpan, object item, Arrangement arrangement, bool repeatable) {
			Content = content;
			Size = size;
			RowSpan = rowSpan;
			ColSpan = colSpan;
			Item = item;
			Arrangement = arrangement;
			Repeatable = repeatable;
		}

		/// <summary>
		/// When the span already matches, the same instance comes back instead of a copy; for
		/// example, UpdateRowSpan(2) on a cell whose RowSpan is 2 returns this.
		/// </summary>
		public ISpanCell<TContent> UpdateRowSpan(int rowSpan) {
			return RowSpan == rowSpan ? this : new SizedLayoutCell<TContent>(Content, Size, rowSpan, ColSpan, Item, Arrangement, Repeatable);
		}

		/// <summary>
		/// Unlike UpdateRowSpan, this always allocates a new cell, even when the arrangement is
		/// unchanged.
		/// </summary>
		public SizedLayoutCell<TContent> UpdateArrangement(Arrangement arrangement) {
			return new SizedLayoutCell<TContent>(Content, Size, RowSpan, ColSpan, Item, arrangement, Repeatable);
		}
		public SizedLayoutCell<TContent> UpdateArrangementAndRepeatable(Arrangement arrangement, bool repeatable) {
			return new SizedLayoutCell<TContent>(Content, Size, RowSpan, ColSpan, Item, arrangement, repeatable);
		}
		/// <summary>
		/// Content and size are replaced together; spans, item, arrangement and the repeatable flag
		/// carry over.
		/// </summary>
		public SizedLayoutCell<TContent> UpdateContentAndSize(TContent content, int size) {
			return new SizedLayoutCell<TContent>(content, size, RowSpan, ColSpan, Item, Arrangement, Repeatable);
		}

		public SizedLayoutCell<TContent> UpdateSize(int size) {
			return new SizedLayoutCell<TContent>(Content, size, RowSpan, ColSpan, Item, Arrangement, Repeatable);
		}

		/// <summary>
		/// Content whose text starts with the product namespace, such as a type name from the
		/// default object.ToString, is shown as &lt;obj&gt; to keep debug output short.
		/// </summary>
		public override string ToString() {
			var s = $"{Content}";
			if (s.StartsWith("GrapeCity.ActiveReports."))
				s = "<obj>";
			return $"Cell {s} len={Size} item={Item}";
		}
	}

	internal class CellGroup<TContent> : ISpanCell<TContent> {
		public readonly LazyList<ISpanCell<TContent>> Cells;
		public readonly GridDirection Direction;

		int mSize;
		public int Size {
			get => mSize;
			private set => mSize = value;
		}

		int mRowSpan;
		public int RowSpan {
			get => mRowSpan;
			private set => mRowSpan = value;
		}
		int mColSpan;
		public int ColSpan {
			get => mColSpan;
			private set => mColSpan = value;
		}
		object mItem;
		public object Item {
			get => mItem;
			private set => mItem = value;
		}

		public CellGroup(LazyList<ISpanCell<TContent>> cells, GridDirection direction, int size, int rowSpan, int colSpan, object item) {
			Cells = cells;
			Direction = direction;
			Size = size;
			RowSpan = rowSpan;
			ColSpan = colSpan;
			Item = item;
		}

		/// <summary>
		/// Always builds a new group, even for an unchanged span, and the new group holds the same
		/// Cells list.
		/// </summary>
		public ISpanCell<TContent> UpdateRowSpan(int rowSpan) {
			return new CellGroup<TContent>(Cells, Direction, Size, rowSpan, ColSpan, Item);
		}

		/// <summary>
		/// Swaps the child list but keeps direction, size, spans and item.
		/// </summary>
		public ISpanCell<TContent> UpdateElements(LazyList<ISpanCell<TContent>> elements) {
			return new CellGroup<TContent>(elements, Direction, Size, RowSpan, ColSpan, Item);
		}

		/// <summary>
		/// Joins the children's own ToString output, so nested groups print recursively inside the
		/// parentheses.
		/// </summary>
		public override string ToString() {
			return $"List({Direction}) len={Size} ({string.Join(",", Cells.Select(a => a.ToString()).ToArray())})";
		}
	}

	abstract class SpannedCellBase<TContent> : ISpanCell<TContent>
	{
		int mSize;
		public int Size
		{
			get => mSize;
			private set => mSize = value;
		}

		int mRowSpan;
		public int RowSpan
		{
			get => mRowSpan;
			private set => mRowSpan = value;
		}
		int mColSpan;
		public int ColSpan
		{
			get => mColSpan;
			private set => mColSpan = value;
		}
		/// <summary>
		/// Spanned cells carry no report item, so Item is always null here.
		/// </summary>
		public object Item => null;

		/// <summary>
		/// The three values are stored in order as Size, RowSpan and ColSpan.
		/// </summary>
		protected SpannedCellBase(int a, int b, int c)
		{
			Size = a;
			RowSpan = b;
			ColSpan = c;
		}

		public abstract ISpanCell<TContent> UpdateRowSpan(int rowSpan);

		public abstract int[] GetHeights();

		/// <summary>
		/// Derived cells add their content to the given per-column lists, using mk to build a
		/// segment factory from their content.
		/// </summary>
		public abstract void FillColumns<TX>(List<LayoutHelpers.Cell<TX>>[] columns, Func<TContent, SegmentFactory<TX>> mk, bool rtl);
	}
}
