namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Layout;

	internal static class StaticLayouts
	{
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> StaticItemLayout(this IReportItem item, Size<int> size, Size<int>? pageSize)
		{
			if (item is null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			var pageWidth = pageSize?.Width;
			var pageHeight = pageSize?.Height;

			// The vertical split is nested around the horizontal one, so each part gets both
			// offsets and both part sizes. The starting offsets are 0.
			var layout = LayoutCombinators.Static(
					size.Height, pageHeight, 0,
					(vArrangement, vspace, voffset) =>
					LayoutCombinators.Static(
					size.Width, pageWidth, 0,
					(hArrangement, hspace, hoffset) =>
					new StaticContentRange(
						item, size,
						ArrangementUtils.CombineArrangements(vArrangement, hArrangement),
						hoffset, voffset,
						hspace, vspace)));

			return layout;
		}

		private sealed class StaticContentRange : SizedItem,
			IStaticContentRange, IContentRange
		{
			private readonly int[] netItemSize;

			public StaticContentRange(IReportItem item,
				Size<int> itemSize, Arrangement2 arrangement,
				/* - distance from the beginning of the sheet to the beginning of the StaticContentRange part of the item */
				int hOffset, int vOffset,
				int width, int height)
				: base(item, width, height, arrangement)
			{
				//this is required so we don't save unnecessary size
				if (!(Equals(itemSize, Size) &&
					hOffset == 0 && vOffset == 0))
				{
					netItemSize = new[]
					{
						itemSize.Width,
						itemSize.Height,
						hOffset, vOffset,
					};
				}
			}

			/// <summary>
			/// Reference to the item being split
			/// </summary>
			public IReportItem Owner => (IReportItem)Item;

			/// <summary>
			/// Full item width in layout units
			/// </summary>
			public int ItemWidth => netItemSize?[0] ?? Width;

			/// <summary>
			/// Full item height in layout units
			/// </summary>
			public int ItemHeight => netItemSize?[1] ?? Height;

			/// <summary>
			/// The horizontal shift of the item part part to be painted in layout units
			/// </summary>
			public float StartHorzRange => netItemSize?[2] ?? 0;

			/// <summary>
			/// The vertical shift of the item part to be painted in layout units
			/// </summary>
			public float StartVertRange => netItemSize?[3] ?? 0;

			/// <summary>
			/// The horizontal shift of the item part part to be painted, in layout units.
			/// -1 indicates that all remaning width should be painted
			/// </summary>
			public float EndHorzRange
			{
				get
				{
					// For example, with a start of 300, a part width of 200 and an item width of
					// 800, the end is 500. When the end reaches the item width, the value is -1,
					// meaning the part runs to the end of the item.
					float endHorzRange = StartHorzRange + Width;
					return endHorzRange < ItemWidth ? endHorzRange : -1f;
				}
			}

			/// <summary>
			/// The vertical shift of the item part part to be painted, in layout units.
			/// -1 indicates that all remaning height should be painted
			/// </summary>
			public float EndVertRange
			{
				get
				{
					float endVertRange = StartVertRange + Height;
					return endVertRange < ItemHeight ? endVertRange : -1f;
				}
			}

			/// <summary>
			/// True if item is extended horisintally both up and down
			/// </summary>
			public bool CompleteItemHorizontally => StartHorzRange == 0 && EndHorzRange == -1f;

			/// <summary>
			/// True if item is extended vertically both up and down
			/// </summary>
			public bool CompleteItemVertically => StartVertRange == 0 && EndVertRange == -1f;
		}
	}
}
