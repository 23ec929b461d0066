namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Threading;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	internal static class CellBuilder
	{
		/// <summary>
		/// The cell holds the item, placed at the cell's top left corner.
		/// </summary>
		public static void SetReportItem(LayoutCell cell, IReportItem item, CancellationToken cancel)
		{
			if (item == null || item.Hidden)
				return;
			var element = FlowLayout.Convert(item, cancel);
			if (element == null)
				return;
			element.Left = Length.Zero;
			element.Top = Length.Zero;
			cell.Item = element;
			cell.Action = item.Action;
		}
	}
}
