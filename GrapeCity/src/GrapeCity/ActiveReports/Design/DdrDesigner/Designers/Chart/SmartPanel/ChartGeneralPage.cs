/*
 * Fills the chart's general smart-panel page with one editor built from the service provider and
 * the chart. It clears its controls first, inside a suspended-layout block, and reports the chart
 * data context.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal sealed class ChartGeneralPage : ChartPageBase
	{
		public ChartGeneralPage(ChartDesigner designer) : base(designer, "General_Panel")
		{
			InitializeComponent();
		}

		public override Guid UserContext => SmartPanelContexts.ChartSPDataContext;
		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				var editor = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, Chart);
				Controls.Add(editor);
			}
		}
	}
}
