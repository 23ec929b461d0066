/*
 * Builds the sorting page from the sort list of the item's first data row grouping, filling the
 * page with the sorting editor made by the containers factory.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SparklineSortingPanel : SparklinePanelBase
	{
		public SparklineSortingPanel(SparklineChartDesigner designer) : base(designer, "Sorting_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			PageReportModel.SortByCollection sortBy = Designer.ReportItem.CustomData.DataRowGroupings[0].Sorting;

			using (new SuspendLayoutTransaction(this))
			{
				// The editor works on the same SortBy collection object taken above, so its
				// changes land in the first row grouping.
				Control sorting = DesignerActionContainersFactory.CreateSortingEditor(ServiceProvider, sortBy, Designer.ReportItem);

				// The editor's own layout is suspended while it is docked to fill the page, before
				// it is added.
				using (new SuspendLayoutTransaction(sorting))
				{
					sorting.Dock = DockStyle.Fill;
				}

				Controls.Add(sorting);
			}
		}
	}
}
