/*
 * Common base for the chart smart-panel pages. It sites each page on the chart report item's site,
 * keeps the chart designer and chart for subclasses to use, and can attach a vertical stack layout
 * manager.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPageBase : DesignerActionPage
	{
		private readonly DvChartDesigner _chartDesigner;
		private readonly Chart _chart;
		/// <summary>
		/// The layout manager goes into ComponentsToDispose so it is released with the page; the
		/// two-argument constructor always asks for it.
		/// </summary>
		public ChartPageBase(DvChartDesigner chartDesigner, bool useStackLayoutManager, string panelName)
			: base(((Component)chartDesigner.ReportItem).Site, panelName)
		{
			_chartDesigner = chartDesigner;
			_chart = chartDesigner.ReportItem;
			if (useStackLayoutManager)
			{
				StackLayoutManager stackLayoutManager = new StackLayoutManager(this, ServiceProvider);
				stackLayoutManager.Direction = StackLayoutDirection.Vertical;
				ComponentsToDispose.Add(stackLayoutManager);
			}
		}
		public ChartPageBase(DvChartDesigner chartDesigner, string panelName)
			: this(chartDesigner, useStackLayoutManager: true, panelName)
		{
		}
		protected Chart Chart => _chart;
		protected DvChartDesigner ChartDesigner => _chartDesigner;
	}
}
