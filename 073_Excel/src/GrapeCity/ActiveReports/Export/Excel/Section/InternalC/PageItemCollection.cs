using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>The page items of a page, a layout row or a layout column.</summary>
	internal sealed class PageItemCollection : List<PageItem>
	{
		/// <summary>The item added last, while it is in the collection.</summary>
		public PageItem LastPageItemAdded { get; private set; }

		public new void Add(PageItem item)
		{
			base.Add(item);
			LastPageItemAdded = item;
		}

		public new bool Remove(PageItem item)
		{
			if (ReferenceEquals(item, LastPageItemAdded))
				LastPageItemAdded = null;
			return base.Remove(item);
		}

		public float TallestPageItemHeight
		{
			get
			{
				float height = 0;
				foreach (var item in this)
					if (item.Bounds.Height > height)
						height = item.Bounds.Height;
				return height;
			}
		}

		public float WidestPageItemWidth
		{
			get
			{
				float width = 0;
				foreach (var item in this)
					if (item.Bounds.Width > width)
						width = item.Bounds.Width;
				return width;
			}
		}
	}
}
