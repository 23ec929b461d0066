/*
 * Sparkline designer page hosting a sorting editor, made by a factory, for the sort expressions of
 * the item's first data row grouping; the editor fills the page.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SortingPanel : SparklinePanelBase
	{
		public SortingPanel(SparklineChartDesigner designer) : base(designer, "Sorting_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// Requires at least one row grouping; only the first grouping's sorting is edited.
			var sortBy = Designer.ReportItem.CustomData.DataRowGroupings[0].Sorting;

			using (new LayoutSuspender(this))
			{
				var sortingGrid = DesignerActionContainersFactory.CreateSortingEditor(
					ServiceProvider,
					sortBy,
					Designer.ReportItem);

				using (new LayoutSuspender(sortingGrid))
				{
					sortingGrid.Dock = DockStyle.Fill;
				}

				Controls.Add(sortingGrid);
			}
		}
	}
}
