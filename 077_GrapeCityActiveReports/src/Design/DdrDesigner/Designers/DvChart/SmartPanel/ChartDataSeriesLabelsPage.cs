/*
 * Builds the data-label editing panel for the series selected in the owning list page, binding
 * each editor by property name to that series' DataLabel, its Style or its Border. The panel
 * listens for the list page's selection-change event and moves between three states. It builds its
 * editors the first time a series is selected, points the existing editors at a newly selected
 * series, and clears its controls when the selection becomes null. The _isInitialized flag records
 * which state it is in, so the controls are built only while it is false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.Enterprise.Data.Expressions;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartDataSeriesLabelsPage : ChartPageBase
	{
		private readonly ChartPlotDataSeriesListPage _ownerList;

		/// <summary>
		/// These strings are property names resolved on the DataLabel or its Style, so they must
		/// match those property names exactly or the editors bind to nothing.
		/// </summary>
		private const string _formatPropName = "Format";

		private const string _textPositionPropName = "TextPosition";

		private const string _templatePropName = "Template";

		private const string _overlappingLabelsPropName = "OverlappingLabels";

		private const string _offsetPropName = "Offset";

		private const string _backgroundColorPropName = "BackgroundColor";

		private const string _labelValuePropName = "Value";

		private ChildPanelHeadingLabel _titleLabel;

		private TypedValueEditor _labelValue;

		private TypedValueEditor _formatCode;

		private TypedValueEditor _overlappingLabels;

		private TypedValueEditor _offset;

		private TypedValueEditor _textPosition;

		private StyleFontEditor _styleFontEditor;

		private TypedValueEditor _backgroundColor;

		private LineStyleEditor _borderEditor;

		/// <summary>
		/// True only between InitializeComponent and DiscardComponent; RebindEditors depends on it
		/// because the editor fields are null until the first build.
		/// </summary>
		private bool _isInitialized = false;

		public ChartDataSeriesLabelsPage(DvChartDesigner item, ChartPlotDataSeriesListPage owner) : base(item, "DataSeriesLabels_Panel")
		{
			_ownerList = owner;
			// With no series selected yet, the page starts empty; the subscription below still
			// lets it build once a series arrives.
			if (_ownerList.SelectedChartSeries != null)
			{
				InitializeComponent();
			}
			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		/// <summary>
		/// Reads SelectedChartSeries.DataLabel directly, so it may run only while a series is
		/// selected. The layout is a heading, a row with value and format, a row with position,
		/// offset and background color, then font and border groups.
		/// </summary>
		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction((Control)this, performLayout: true))
			{
				_labelValue = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.ValueLabel, (object)_ownerList.SelectedChartSeries.DataLabel, _labelValuePropName);
				_formatCode = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, ChartDataSmartPanel.FormatCode, (object)_ownerList.SelectedChartSeries.DataLabel.Style, _formatPropName);
				_offset = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.OffsetLabel, (object)_ownerList.SelectedChartSeries.DataLabel, _offsetPropName);
				_textPosition = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.TextPositionLabel, (object)_ownerList.SelectedChartSeries.DataLabel, _textPositionPropName);
				_backgroundColor = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.BackGroundColorLabel, (object)_ownerList.SelectedChartSeries.DataLabel, _backgroundColorPropName);
				_styleFontEditor = new StyleFontEditor(ServiceProvider, _ownerList.SelectedChartSeries.DataLabel.Style, (ReportItem)(object)Chart, true, true, true);
				_borderEditor = new LineStyleEditor(ServiceProvider, _ownerList.SelectedChartSeries.DataLabel.Border, DvChartSmartPanel.BorderGroupLabel);
				_titleLabel = new ChildPanelHeadingLabel(ServiceProvider);
				_titleLabel.TabIndex = 0;
				_titleLabel.Text = ChartDataSmartPanel.PointLabels;
				((Control)this).Controls.Add(Stack(performLayout: true, (Control)_titleLabel, Row((Control)_labelValue, (Control)(object)_formatCode), Row((Control)(object)_textPosition, (Control)(object)_offset, (Control)(object)_backgroundColor), (Control)(object)_styleFontEditor, (Control)(object)_borderEditor));
			}
			_isInitialized = true;
		}

		/// <summary>
		/// A null selection on a page that was never built falls through every branch and changes
		/// nothing.
		/// </summary>
		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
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

		/// <summary>
		/// Only the controls are removed and the editor fields keep their old instances; resetting
		/// the flag sends the next selection through InitializeComponent, which creates new
		/// editors.
		/// </summary>
		private void DiscardComponent()
		{
			using (new SuspendLayoutTransaction((Control)this, performLayout: true))
			{
				((Control)this).Controls.Clear();
			}
			_isInitialized = false;
		}

		/// <summary>
		/// Format is bound to DataLabel.Style rather than DataLabel, the same target used when the
		/// editor was created.
		/// </summary>
		private void RebindEditors()
		{
			_labelValue.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.DataLabel, _labelValuePropName);
			_formatCode.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.DataLabel.Style, _formatPropName);
			_offset.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.DataLabel, _offsetPropName);
			_textPosition.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.DataLabel, _textPositionPropName);
			_backgroundColor.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.DataLabel, _backgroundColorPropName);
			_styleFontEditor.RebindStyle(_ownerList.SelectedChartSeries.DataLabel.Style);
			_borderEditor.RebindEditors(_ownerList.SelectedChartSeries.DataLabel.Border);
		}

		public override Guid UserContext => ChartUserContexts.DvChartDataSeriesLabelsPage;
	}
}
