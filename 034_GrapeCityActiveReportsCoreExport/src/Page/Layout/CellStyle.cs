namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// A cell's look: the style its borders and background come from (may be null) and extra padding.
	/// </summary>
	internal sealed class CellStyle
	{
		public CellStyle(IStyle style)
		{
			Style = style;
		}

		public IStyle Style { get; }

		public Length PaddingBottom { get; set; }
	}
}
