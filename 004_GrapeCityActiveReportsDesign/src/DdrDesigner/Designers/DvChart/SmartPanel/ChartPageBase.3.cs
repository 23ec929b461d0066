/*
 * Base for the chart smart-panel pages. It registers the page under the chart report item's site
 * and a panel key, and exposes the chart designer and its report item to subclasses. On request it
 * attaches a vertical StackLayoutManager that is added to ComponentsToDispose. Pages that build
 * their own Stack pass false, while the two-argument constructor passes true.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPageBase : DesignerActionPage
	{
		public ChartPageBase(DvChartDesigner chartDesigner, bool initStackLayoutManager, string panelKey) : base(chartDesigner.ReportItem.Site, panelKey)
		{
			this._chartDesigner = chartDesigner;
			this._chart = chartDesigner.ReportItem;
			if (initStackLayoutManager)
			{
				StackLayoutManager stackLayoutManager = new StackLayoutManager(this, ServiceProvider);
				stackLayoutManager.Direction = StackLayoutDirection.Vertical;
				ComponentsToDispose.Add(stackLayoutManager);
			}
		}
		public ChartPageBase(DvChartDesigner chartDesigner, string panelKey) : this(chartDesigner, true, panelKey)
		{
		}
		protected GrapeCity.ActiveReports.PageReportModel.DV.Chart Chart
		{
			get
			{
				return this._chart;
			}
		}
		protected DvChartDesigner ChartDesigner
		{
			get
			{
				return this._chartDesigner;
			}
		}
	}
}
