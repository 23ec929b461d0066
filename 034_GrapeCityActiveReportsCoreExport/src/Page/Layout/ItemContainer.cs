namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Drawn items (shapes and lines) written together as one VML group; the container spans them all.
	/// </summary>
	internal sealed class ItemContainer : LayoutElement
	{
		public ItemContainer(IEnumerable<IReportItem> items)
		{
			var list = items.ToList();
			Left = list.Aggregate(list[0].Left, (m, i) => i.Left < m ? i.Left : m);
			Top = list.Aggregate(list[0].Top, (m, i) => i.Top < m ? i.Top : m);
			var right = list.Aggregate(list[0].Left + list[0].Width, (m, i) => i.Left + i.Width > m ? i.Left + i.Width : m);
			var bottom = list.Aggregate(list[0].Top + list[0].Height, (m, i) => i.Top + i.Height > m ? i.Top + i.Height : m);
			Width = right - Left;
			Height = bottom - Top;
			Items = list.Select(i =>
			{
				var item = new RenderedItem(i) { Parent = this };
				item.Left = i.Left - Left;
				item.Top = i.Top - Top;
				return item;
			}).ToList();
			ReportItem = list[0];
		}

		public List<RenderedItem> Items { get; }
	}
}
