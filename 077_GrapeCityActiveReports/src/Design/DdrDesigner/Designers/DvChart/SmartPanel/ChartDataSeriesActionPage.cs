/*
 * A smart-panel page that shows a single ActionEditor for the data-series action passed to the
 * constructor, wrapped in a DesignAction tied to the chart.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartDataSeriesActionPage : ChartPageBase
	{
		/// <summary>
		/// Chart Data Series Action Page.
		/// </summary>
		/// <param name="designer">Chart Designer.</param>
		/// <param name="action">Data Series Action.</param>
		public ChartDataSeriesActionPage(DvChartDesigner designer, PageReportModel.Action action) : base(designer, "DataSeriesAction_Panel")
		{
			// The editor is built once here, and the page keeps no field for it and subscribes to
			// no selection event, so it keeps editing the action it was constructed with.
			var actionEditor = new ActionEditor(ServiceProvider, new DesignAction(Chart, action), false);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(actionEditor);
			}
		}

		public override Guid UserContext => ChartUserContexts.DvChartDataSeriesActionContext;
	}
}
