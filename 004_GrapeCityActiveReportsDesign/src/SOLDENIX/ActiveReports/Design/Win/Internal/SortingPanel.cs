/*
 * Fills the sorting page with a single sorting editor that edits the Sorting collection of the
 * report item's first data row grouping.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SortingPanel : SparklinePanelBase
	{
		public SortingPanel(SparklineChartDesigner designer)
			: base(designer, "Sorting_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// Only the first row grouping is used, so the collection must hold at least one.
			var sortByshowFields = Designer.ReportItem.CustomData.DataRowGroupings[0].Sorting;
			using (new LayoutSuspender(this))
			{
				var container = DesignerActionContainersFactory.CreateSortingEditor(ServiceProvider, sortByshowFields, Designer.ReportItem);

				using (new LayoutSuspender(container))
				{
					// Docked to fill, so the editor takes up the whole page.
					container.Dock = DockStyle.Fill;
				}

				this.Controls.Add(container);
			}
		}
	}
}
