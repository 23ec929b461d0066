/*
 * Builds the point-label editors for the data series selected in the owning list page and keeps
 * them aimed at that series as the selection changes. The constructor builds the controls only
 * when a series is already selected, then subscribes to SelectedChartSeriesChanged. The handler
 * then builds, rebinds or clears the controls, depending on whether a series is selected and
 * whether the editors already exist. Rebinding reuses the existing editor instances and only swaps
 * the objects they edit.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using SR = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartDataSeriesLabelsPage : ChartPageBase
	{
		public ChartDataSeriesLabelsPage(DvChartDesigner charItemDesigner, ChartPlotDataSeriesListPage ownerList)
			: base(charItemDesigner, "DataSeriesLabels_Panel")
		{
			_ownerList = ownerList;
			// Every editor binds to the selected series' DataLabel, so with no selection the page
			// stays empty until the change event supplies one.
			if (_ownerList.SelectedChartSeries != null)
				InitializeComponent();

			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				_labelValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.ValueLabel, _ownerList.SelectedChartSeries.DataLabel, _labelValuePropName);
				_formatCode = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Design.Resources.ChartDataSmartPanel.FormatCode, _ownerList.SelectedChartSeries.DataLabel.Style, _formatPropName);
				_offset = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.OffsetLabel, _ownerList.SelectedChartSeries.DataLabel, _offsetPropName);
				_textPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.TextPositionLabel, _ownerList.SelectedChartSeries.DataLabel, _textPositionPropName);
				_backgroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.BackGroundColorLabel, _ownerList.SelectedChartSeries.DataLabel, _backgroundColorPropName);
				_styleFontEditor = new StyleFontEditor(ServiceProvider, _ownerList.SelectedChartSeries.DataLabel.Style, Chart, true, true, true);
				_borderEditor = new LineStyleEditor(ServiceProvider, _ownerList.SelectedChartSeries.DataLabel.Border, SR.BorderGroupLabel);

				_titleLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_titleLabel.TabIndex = 0;
				_titleLabel.Text = ChartDataSmartPanel.PointLabels;

				Controls.Add(Stack(true,
					_titleLabel,
					Row(_labelValue, _formatCode),
					Row(_textPosition, _offset, _backgroundColor),
					_styleFontEditor,
					_borderEditor));
			}

			_isInitialized = true;
		}

		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
			// An empty selection with nothing built falls through all three branches and does
			// nothing.
			if (_ownerList.SelectedChartSeries != null && !_isInitialized)
			{
				InitializeComponent();
			}
			else if (_ownerList.SelectedChartSeries != null && _isInitialized)
			{
				RebindEditors();
			}
			else if ((_ownerList.SelectedChartSeries == null) && _isInitialized)
			{
				DiscardComponent();
			}
		}

		private void DiscardComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			// With the flag cleared, the next non-null selection creates fresh editors instead of
			// rebinding the old ones, which are no longer in Controls.
			_isInitialized = false;
		}

		private void RebindEditors()
		{
			// Each editor is retargeted to the property name it was built with; format and font
			// follow DataLabel.Style and the border follows DataLabel.Border.
			_labelValue.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel, _labelValuePropName);
			_formatCode.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel.Style, _formatPropName);
			_offset.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel, _offsetPropName);
			_textPosition.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel, _textPositionPropName);
			_backgroundColor.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel, _backgroundColorPropName);
			_styleFontEditor.RebindStyle(_ownerList.SelectedChartSeries.DataLabel.Style);
			_borderEditor.RebindEditors(_ownerList.SelectedChartSeries.DataLabel.Border);
		}

		public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartDataSeriesLabelsPage;
	}
}
