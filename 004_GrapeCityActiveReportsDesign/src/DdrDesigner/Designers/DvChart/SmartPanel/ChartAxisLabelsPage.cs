/*
 * Hosts the axis labels child panel. A document-style SmartPanelControl shows the wizard group
 * that DvChartSmartPanelBuilder builds for the chart designer, under a heading label.
 */
using GDI = System.Drawing;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using Res = GrapeCity.ActiveReports.Design.Resources.SmartPanels;

using ChartAxis = GrapeCity.ActiveReports.PageReportModel.Chart.Axis;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartAxisLabelsPage : ChartPageBase
	{
		SmartPanelControl _childPanel;
		ChildPanelHeadingLabel _headingLabel;

		public ChartAxisLabelsPage(DvChartDesigner chartDesigner)
			: base(chartDesigner, false, "AxisLabels_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// The fill panel is added before the top-docked heading. WinForms docks controls from the
		/// highest index down, so the heading takes the top strip first and the panel fills the
		/// remaining space.
		/// </summary>
		void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);
			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildAxisLabelsChildSmartPanel(ChartDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;
			_childPanel.Dock = DockStyle.Fill;

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_headingLabel.Text = Res.DvChart.LabelsPageHeading;
			_headingLabel.Dock = DockStyle.Top;

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.AddRange(new Control[] { _childPanel, _headingLabel });
			}
		}

		void Axis_TypeChanged(object sender, EventArgs e)
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			var axis = ChartDesigner.SelectedItem as AxisDesigner;
			if (axis != null)
			{
				axis.TypeChanged -= Axis_TypeChanged;
			}
			base.Dispose(disposing);
		}

		public override Guid UserContext
		{
			get
			{
				return Win.Internal.SmartPanelContexts.DvChartAxisLabelsContext;
			}
		}
	}
}
