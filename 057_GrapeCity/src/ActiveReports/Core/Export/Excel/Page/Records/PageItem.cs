using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (PageLayout, SheetBuilder): a layout area that takes cells, with its place on the
	/// sheet in twips (its page's top is moved down below the pages before it on the same sheet).
	/// </summary>
	internal sealed class PageItem
	{
		public PageItem(ILayoutArea area, float left, float top)
		{
			Area = area;
			Left = left;
			Top = top;
		}

		public ILayoutArea Area { get; }

		public float Left { get; }

		public float Top { get; }

		public float Right => Left + Area.Width;

		public float Bottom => Top + Area.Height;
	}
}
