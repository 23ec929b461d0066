/*
 * An immutable set of items on one page, in which items are identified only by ItemIndex. Append
 * unions new items into the set, dropping duplicate indices, and equality compares the page and
 * the ordered index sequence. Any two empty selections are equal, whatever their page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Viewer.Common.Model
{
	public struct DocumentSelection : IEquatable<DocumentSelection>
	{
		/// <summary>
		/// Two items count as the same item when their ItemIndex values match; the index also
		/// serves as the hash.
		/// </summary>
		private class ItemIndexComparer : IEqualityComparer<DocumentModel.IPageItem>
		{
			public static readonly IEqualityComparer<DocumentModel.IPageItem> Instance = new ItemIndexComparer();

			public bool Equals(DocumentModel.IPageItem x, DocumentModel.IPageItem y)
			{
				return x.ItemIndex == y.ItemIndex;
			}

			public int GetHashCode(DocumentModel.IPageItem obj)
			{
				return obj.ItemIndex;
			}
		}

		public static DocumentSelection Empty = new DocumentSelection(0, new DocumentModel.IPageItem[0]);

		public DocumentSelection(int pageIndex, IEnumerable<DocumentModel.IPageItem> items)
			: this()
		{
			if (pageIndex < 0)
			{
				throw new ArgumentOutOfRangeException("pageIndex");
			}
			PageIndex = pageIndex;
			// ToList copies the items, so later changes to the source sequence do not reach the
			// selection.
			Items = items.ToList().AsReadOnly();
		}

		public DocumentSelection Append(IEnumerable<DocumentModel.IPageItem> items)
		{
			// Appending items to an empty selection throws, but appending nothing succeeds.
			if (IsEmpty && items.Any())
			{
				throw new InvalidOperationException("Cannot append to empty selection");
			}
			// Union keeps the existing items first, then the new ones whose index is not yet
			// present; {1,3} appended with {3,4} gives {1,3,4}.
			return new DocumentSelection(PageIndex, Items.Union(items, ItemIndexComparer.Instance));
		}

		/// <summary>
		/// To get the page index of selected items.
		/// </summary>
		public int PageIndex { get; private set; }

		/// <summary>
		/// To get selected items array on the specific page.
		/// </summary>
		public IList<DocumentModel.IPageItem> Items { get; private set; }

		/// <summary>
		/// To indicate whether or not any item was selected.
		/// </summary>
		public bool IsEmpty => Items.Count == 0;

		/// <summary>
		/// Order matters here, so {1,3} and {3,1} on the same page are unequal.
		/// </summary>
		public bool Equals(DocumentSelection other)
		{
			if (IsEmpty)
			{
				return other.IsEmpty;
			}
			if (PageIndex == other.PageIndex)
			{
				return Items.Count == other.Items.Count && Items.SequenceEqual(other.Items, ItemIndexComparer.Instance);
			}
			return false;
		}
	}
}
