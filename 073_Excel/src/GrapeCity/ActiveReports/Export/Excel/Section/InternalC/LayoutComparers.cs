using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>Columns by their left edge.</summary>
	internal sealed class SortLayoutColumnsLeftToRightComparer : IComparer<LayoutColumn>
	{
		public static readonly SortLayoutColumnsLeftToRightComparer Singleton = new SortLayoutColumnsLeftToRightComparer();

		public int Compare(LayoutColumn x, LayoutColumn y) => x.Position.CompareTo(y.Position);
	}

	/// <summary>Rows by their top edge.</summary>
	internal sealed class SortLayoutRowsTopToBottomComparer : IComparer<LayoutRow>
	{
		public static readonly SortLayoutRowsTopToBottomComparer Singleton = new SortLayoutRowsTopToBottomComparer();

		public int Compare(LayoutRow x, LayoutRow y) => x.Position.CompareTo(y.Position);
	}

	/// <summary>Page items by their top edge, then their left edge.</summary>
	internal sealed class SortPageItemsTopToBottomLeftToRightComparer : IComparer<PageItem>
	{
		public static readonly SortPageItemsTopToBottomLeftToRightComparer Singlton = new SortPageItemsTopToBottomLeftToRightComparer();

		public int Compare(PageItem x, PageItem y)
		{
			int result = x.Bounds.Top.CompareTo(y.Bounds.Top);
			return result != 0 ? result : x.Bounds.Left.CompareTo(y.Bounds.Left);
		}
	}

	/// <summary>Page items by their left edge.</summary>
	internal sealed class SortPageItemsLeftToRightComparer : IComparer<PageItem>
	{
		public static readonly SortPageItemsLeftToRightComparer Singlton = new SortPageItemsLeftToRightComparer();

		public int Compare(PageItem x, PageItem y) => x.Bounds.Left.CompareTo(y.Bounds.Left);
	}

	/// <summary>
	/// The items of a layout row in the order the export walks the columns: by their column, and in one column the
	/// coloured areas before what stands on them.
	/// </summary>
	internal sealed class SortPageItemsOnLayoutRowComparer : IComparer<PageItem>
	{
		public static readonly SortPageItemsOnLayoutRowComparer Singlton = new SortPageItemsOnLayoutRowComparer();

		public int Compare(PageItem x, PageItem y)
		{
			float left = x.parentColumn?.Position ?? x.Bounds.Left, otherLeft = y.parentColumn?.Position ?? y.Bounds.Left;
			int result = left.CompareTo(otherLeft);
			return result != 0 ? result : y.IsBackColor.CompareTo(x.IsBackColor);
		}
	}
}
