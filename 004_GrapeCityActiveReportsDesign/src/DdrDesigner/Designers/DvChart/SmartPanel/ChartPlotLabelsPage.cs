/*
 * Hosts a nested smart panel that fills the page. Its wizard group comes from
 * DvChartSmartPanelBuilder.BuildPlotLabelsChildSmartPanel for this designer, and it uses the
 * document-view style, so the label sub-pages appear inside this page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotLabelsPage : ChartPageBase
	{
		private Size _cachedSize;
		private SmartPanelControl _childPanel;

		public ChartPlotLabelsPage(DvChartDesigner designer)
			: base(designer, false, "PlotLabels_Panel")
		{
			_cachedSize = Size.Empty;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider)
			{
				Dock = DockStyle.Fill,
			};
			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildPlotLabelsChildSmartPanel(ChartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_childPanel);
			}
		}

		public override Guid UserContext => global::GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartPlotLabelsContext;
	}
}
