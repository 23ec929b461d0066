namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>A column of the sheet's grid: its left and width in inches and the page items that start in it.</summary>
	internal sealed class LayoutColumn
	{
		public float Position { get; set; }

		public float Width { get; set; }

		public PageItemCollection PageItems { get; } = new PageItemCollection();
	}
}
