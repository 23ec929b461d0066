/*
 * Fills the page with one nested smart panel, drawn in document-view style, whose wizard group is
 * built from the chart's designer at construction. The page's controls are cleared first, so that
 * panel is its only control.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Container page that hosts the child smart panel of encoding pages built for the chart's
	/// designer.
	/// </summary>
	internal class ChartPlotEncodingsPage : ChartPageBase
	{
		/// <summary>
		/// Assigned once in InitializeComponent and never replaced, so the nested pages are fixed
		/// for this page's lifetime.
		/// </summary>
		private SmartPanelControl _childPanel;
		
		public ChartPlotEncodingsPage(DvChartDesigner designer)
			: base(designer, false, "PlotEncodings_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider) { Dock = System.Windows.Forms.DockStyle.Fill };
			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildEncodingChildSmartPanel(ChartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(_childPanel);
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotEncodingsContext;
			}
		}
	}
}
