/*
 * Builds the page for the selected axis's label settings: visibility, format, angle, writing mode,
 * and, when the axis allows them, layout and row count. AxisUtils decides which optional editors
 * exist, and a null field means that editor is left off the page. A type change on the axis reruns
 * the whole build, so those checks are applied again.
 */
using GDI = System.Drawing;
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using ChartAxis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;
using GrapeCity.ActiveReports.PageReportModel;
using Res = GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartAxisLabelsGeneralPage : ChartPageBase
	{
		TypedValueEditor _showLabels;
		TypedValueEditor _labelsFormat;
		TypedValueEditor _labelsAngle;
		TypedValueEditor _labelsWritingMode;
		TypedValueEditor _labelsRowCount;
		TypedValueEditor _labelsLayout;

		public ChartAxisLabelsGeneralPage(DvChartDesigner chartDesigner) :
			base(chartDesigner, "AxisLabelsGeneral_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// Removing the handler before adding it means a rebuild started by Axis_TypeChanged does
		/// not register the handler a second time.
		/// </summary>
		void InitializeComponent()
		{
			var axis = ChartDesigner.SelectedItem as AxisDesigner;
			axis.TypeChanged -= Axis_TypeChanged;
			axis.TypeChanged += Axis_TypeChanged;
			var axisLabelsProperty = ComponentProperty.Create(axis, nameof(axis.Labels));
			_showLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Res.DvChart.ShowLabelsCheckLabel, axisLabelsProperty);

			var axisLabelFormatProperty = ComponentProperty.Create(axis, nameof(axis.Format));
			_labelsFormat = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.FormatLabel, axisLabelFormatProperty);

			var axisLabelAngleProperty = ComponentProperty.Create(axis, nameof(axis.LabelAngle));
			_labelsAngle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.AngleLabel, axisLabelAngleProperty);

			var axisLabelWritingModeProperty = ComponentProperty.Create(axis.LabelStyle, nameof(axis.LabelStyle.WritingMode));
			_labelsWritingMode = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.WritingMode, axisLabelWritingModeProperty);

			var axisLabelLayoutProperty = ComponentProperty.Create(axis, nameof(axis.LabelLayout));
			_labelsLayout = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.LabelLayout, axisLabelLayoutProperty);

			if (AxisUtils.IsRowCountVisible(axis))
			{
				var axisLabelRowCountProperty = ComponentProperty.Create(axis, nameof(axis.LabelRowCount));
				_labelsRowCount = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.RowCountLabel, axisLabelRowCountProperty);
			}
			else
			{
				_labelsRowCount = null;
			}
			if (AxisUtils.IsLabelLayoutVisible(axis))
			{
				axisLabelLayoutProperty = ComponentProperty.Create(axis, nameof(axis.LabelLayout));
				_labelsLayout = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.DvChart.LabelLayout, axisLabelLayoutProperty);
			}
			else
			{
				_labelsLayout = null;
			}

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_showLabels);
				Controls.Add(_labelsFormat);
				Controls.Add(_labelsAngle);
				Controls.Add(_labelsWritingMode);

				if (!(_labelsLayout is null))
				{
					Controls.Add(_labelsLayout);
				}
				if (!(_labelsRowCount is null))
				{
					Controls.Add(_labelsRowCount);
				}
			}
		}
		private void Axis_TypeChanged(object sender, EventArgs e)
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
				return Win.Internal.SmartPanelContexts.DvChartPlotLabelsGeneralContext;
			}
		}
	}
}
