/*
 * Builds the chart's general smart-panel page, which replaces any existing controls with a single
 * editor created from the service provider and the chart, and reports the chart data smart-panel
 * context.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal sealed class ChartGeneralPage : ChartPageBase
	{
		public ChartGeneralPage(ChartDesigner designer)
			: base(designer, "General_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new Design.Controls.SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				var editor = new ReportItemNameTooltipDataSetNameEditor(this.ServiceProvider, this.Chart);
				this.Controls.Add(editor);
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ChartSPDataContext;
			}
		}
	}
}
