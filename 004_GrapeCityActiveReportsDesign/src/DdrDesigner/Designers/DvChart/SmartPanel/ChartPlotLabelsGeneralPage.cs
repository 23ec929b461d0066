/*
 * Builds the labels general page: four editors bound to properties of the selected plot's Labels
 * (template, overlapping mode, offset, text position). They are added in the order template, text
 * position, overlapping labels, offset, not in creation order.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPlotLabelsGeneralPage : ChartPageBase
	{
		public ChartPlotLabelsGeneralPage(DvChartDesigner designer) : base(designer, "PlotLabelsGeneral_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var plot = ChartDesigner.SelectedPlot;

			_labeltemplate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LabelTemplateLabel, plot.Labels, _templatePropName);
			_overlappingLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OverlappingLabelsModeLabel, plot.Labels, _overlappingLabelsPropName);
			_offset = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OffsetLabel, plot.Labels, _offsetPropName);
			_textPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TextPositionLabel, plot.Labels, _textPositionPropName);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_labeltemplate);
				Controls.Add(_textPosition);
				Controls.Add(_overlappingLabels);
				Controls.Add(_offset);
			}
		}

		public override Guid UserContext => global::GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartPlotLabelsGeneralContext;
	}
}
