using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using static GrapeCity.ActiveReports.PageReportModel.Chart;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartAxisScalePage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;

		private TypedValueEditor _axisScaleType;
		private TypedValueEditor _axisScaleMin;
		private TypedValueEditor _axisScaleMax;
		private TypedValueEditor _axisScaleLogBase;

		public ChartAxisScalePage(DvChartDesigner designer)
			: base(designer, "AxisScale_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var axis = ChartDesigner.SelectedItem as AxisDesigner;

			_headingLabel = new (ServiceProvider);

			var axisScaleTypeProperty = ComponentProperty.Create(axis, nameof(Axis.Scale));

			_axisScaleType = new (ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.AxisScaleTypeLabel, axisScaleTypeProperty);
			_axisScaleType.ValueChanged += AxisScaleType_ValueChanged;

			var axisMinimumProperty = ComponentProperty.Create(axis, nameof(Axis.Min));
			_axisScaleMin = new (ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.AxisMinLabel, axisMinimumProperty);

			var axisMaximumProperty = ComponentProperty.Create(axis, nameof(Axis.Max));
			_axisScaleMax = new (ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.AxisMaxLabel, axisMaximumProperty);

			var axisLogBaseProperty = ComponentProperty.Create(axis, nameof(Axis.LogBase));
			_axisScaleLogBase = new (ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.AxisLogBaseLabel, axisLogBaseProperty);

			UpdateLogBaseEditorEnabledStatus();

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.ScalePageHeading;
				Controls.Add(_headingLabel);
				Controls.Add(_axisScaleType);
				Controls.Add(_axisScaleMin);
				Controls.Add(_axisScaleMax);
				Controls.Add(_axisScaleLogBase);
			}
		}

		private void AxisScaleType_ValueChanged(object sender, EventArgs e)
		{
			UpdateLogBaseEditorEnabledStatus();
		}

		private void UpdateLogBaseEditorEnabledStatus()
		{
			if ((ValueScaleType)_axisScaleType.Value == ValueScaleType.Logarithmic)
			{
				_axisScaleLogBase.Enabled = true;
			}
			else
			{
				_axisScaleLogBase.Enabled = false;
			}
		}

		public override Guid UserContext => ChartUserContexts.DvChartAxisScaleContext;
	}
}
