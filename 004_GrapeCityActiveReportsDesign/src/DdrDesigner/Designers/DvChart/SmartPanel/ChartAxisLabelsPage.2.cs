/*
 * Hosts a nested smart panel for axis labels. InitializeComponent fills it with the wizard group
 * that DvChartSmartPanelBuilder builds for the chart designer, and docks it to fill the page
 * beneath a top-docked heading.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using DD = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using DP = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Windows.Forms;
using DR = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartAxisLabelsPage : ChartPageBase
	{
		public ChartAxisLabelsPage(DvChartDesigner designer)
			: base(designer, false, "AxisLabels_Panel")
		{
			InitializeComponent();
		}

		void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);
			_childPanel.WizardGroup = SmartPanel.DvChartSmartPanelBuilder.BuildAxisLabelsChildSmartPanel(ChartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;
			_childPanel.Dock = DockStyle.Fill;
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = DR.LabelsPageHeading, Dock = DockStyle.Top };
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.AddRange(new Control[] { _childPanel, _headingLabel });
			}
		}

		private void Axis_TypeChanged(object sender, EventArgs args)
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			AxisDesigner ad = ChartDesigner.SelectedItem as AxisDesigner;
			if (ad != null)
			{
				ad.TypeChanged -= new EventHandler<EventArgs>(Axis_TypeChanged);
			}
			base.Dispose(disposing);
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartAxisLabelsContext;
			}
		}
	}
}
