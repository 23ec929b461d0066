/*
 * Builds the smart-panel page for editing the data labels of the series currently selected in the
 * owning series list page. The editors are created the first time a series is selected, each bound
 * to a property of that series' DataLabel or of its Style or Border. Later selection changes
 * rebind the same editor instances to the new series, and clearing the selection removes the
 * controls. The _isInitialized flag records whether editors exist and decides which of these three
 * paths OnSelectedChartSeriesChanged takes.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using SmartPanels = GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartDataSeriesLabelsPage : ChartPageBase
	{
		private TypedValueEditor _labelValue;
		private TypedValueEditor _formatCode;
		private TypedValueEditor _offset;
		private TypedValueEditor _textPosition;
		private StyleFontEditor _styleFontEditor;
		private TypedValueEditor _backgroundColor;
		private LineStyleEditor _borderEditor;

		/// <summary>
		/// These names are passed as property names to the editors, so they must match the target
		/// objects. Format lives on DataLabel.Style, while Value, Offset, TextPosition and
		/// BackgroundColor live on DataLabel itself.
		/// </summary>
		private const string _formatPropName = "Format";
		private const string _textPositionPropName = "TextPosition";
		private const string _templatePropName = "Template";
		private const string _overlappingLabelsPropName = "OverlappingLabels";
		private const string _offsetPropName = "Offset";
		private const string _backgroundColorPropName = "BackgroundColor";
		private const string _labelValuePropName = "Value";

		private ChildPanelHeadingLabel _titleLabel;
		/// <summary>
		/// This is the source of the selected series, and its change event drives the whole
		/// lifecycle of this page.
		/// </summary>
		private readonly ChartPlotDataSeriesListPage _ownerList;

		private bool _isInitialized;

		/// <summary>
		/// Editors are built here only when the owner already has a selection. Otherwise
		/// construction waits for the first SelectedChartSeriesChanged, which the subscription
		/// below delivers.
		/// </summary>
		public ChartDataSeriesLabelsPage(DvChartDesigner chartDesigner, ChartPlotDataSeriesListPage ownerList)
			: base(chartDesigner, "DataSeriesLabels_Panel")
		{
			_ownerList = ownerList;
			if (_ownerList.SelectedChartSeries != null)
				InitializeComponent();
			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		/// <summary>
		/// The body dereferences SelectedChartSeries.DataLabel throughout, so callers must ensure a
		/// series is selected. Layout is suspended while the editors are created and stacked, so
		/// the panel is laid out once. The stack reads top to bottom: heading, value and format,
		/// position with offset and background, font, border.
		/// </summary>
		private void InitializeComponent()
		{
			using (new Controls.SuspendLayoutTransaction(this, true))
			{
				_labelValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.ValueLabel,
					_ownerList.SelectedChartSeries.DataLabel, _labelValuePropName);
				_formatCode = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					ChartData.FormatCode,
					_ownerList.SelectedChartSeries.DataLabel.Style, _formatPropName);
				_offset = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.OffsetLabel,
					_ownerList.SelectedChartSeries.DataLabel, _offsetPropName);
				_textPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.TextPositionLabel,
					_ownerList.SelectedChartSeries.DataLabel, _textPositionPropName);
				_backgroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.BackGroundColorLabel,
					_ownerList.SelectedChartSeries.DataLabel, _backgroundColorPropName);
				_styleFontEditor = new StyleFontEditor(ServiceProvider, _ownerList.SelectedChartSeries.DataLabel.Style, Chart, true, true, true);

				_borderEditor = new LineStyleEditor(ServiceProvider, _ownerList.SelectedChartSeries.DataLabel.Border, SmartPanels.DvChart.BorderGroupLabel);

				_titleLabel = new ChildPanelHeadingLabel(ServiceProvider) { TabIndex = 0, Text = ChartData.PointLabels };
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
			// Three cases are handled: first selection builds, a later selection rebinds, and a
			// cleared selection tears down. A null selection on an unbuilt page does nothing.
			if (_ownerList.SelectedChartSeries != null && !_isInitialized)
			{
				InitializeComponent();
			}
			else if (_ownerList.SelectedChartSeries != null && _isInitialized)
			{
				RebindEditors();
			}
			else if (_ownerList.SelectedChartSeries == null && _isInitialized)
			{
				DiscardComponent();
			}
		}

		private void DiscardComponent()
		{
			using (new Controls.SuspendLayoutTransaction(this, true))
			{
				// The editor fields keep their references after the controls are removed.
				// Resetting the flag below is what makes the next selection rebuild instead of
				// rebind.
				Controls.Clear();
			}
			_isInitialized = false;
		}

		private void RebindEditors()
		{
			// Each target and property name here must mirror InitializeComponent. For example,
			// Format binds to DataLabel.Style and Offset binds to DataLabel, or an editor would
			// show the wrong property after switching series.
			_labelValue.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel, _labelValuePropName);
			_formatCode.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel.Style, _formatPropName);
			_offset.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel, _offsetPropName);
			_textPosition.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel, _textPositionPropName);
			_backgroundColor.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.DataLabel, _backgroundColorPropName);
			_styleFontEditor.RebindStyle(_ownerList.SelectedChartSeries.DataLabel.Style);
			_borderEditor.RebindEditors(_ownerList.SelectedChartSeries.DataLabel.Border);
		}

		public override Guid UserContext
		{
			get { return SmartPanelContexts.DvChartDataSeriesLabelsPage; }
		}
	}
}
