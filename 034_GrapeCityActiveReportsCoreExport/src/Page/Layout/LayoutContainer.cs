namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Elements written one below the other (the flow of a body, a section or a container's items).
	/// </summary>
	internal sealed class LayoutContainer : LayoutElement
	{
		/// <param name="items">The elements, placed relative to the container.</param>
		/// <param name="sort">Order the elements from top to bottom (then left to right); otherwise they keep the given order.</param>
		public LayoutContainer(IEnumerable<ILayoutElement> items, bool sort)
		{
			Items = sort ? items.OrderBy(i => i.Top.ToTwips()).ThenBy(i => i.Left.ToTwips()).ToList() : items.ToList();
			foreach (var item in Items)
				item.Parent = this;
			Width = ContentWidth;
			Height = Items.Count == 0 ? Length.Zero : Items.Max(i => LayoutGeometry.Bottom(i));
		}

		public List<ILayoutElement> Items { get; }

		/// <summary>
		/// The right edge of the rightmost element.
		/// </summary>
		public Length ContentWidth => Items.Count == 0 ? Length.Zero : Items.Max(i => LayoutGeometry.Right(i));
	}
}
