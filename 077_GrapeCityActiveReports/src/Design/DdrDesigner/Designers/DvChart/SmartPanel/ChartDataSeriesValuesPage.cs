/*
 * Shows the value editors for the data series currently selected in the owning series list page,
 * and picks which editors appear from the selected plot's type. The constructor builds every
 * editor against placeholder objects. RebindEditors then points the relevant editors at the real
 * series and its DataValues, and AddControls lays out only the editors that the plot type uses.
 * Both methods switch on the same plot types and each plot family reads DataValues by fixed index,
 * so the layout and the index mapping must change together. A later selection change from the
 * owner list only triggers a rebind, not a new layout.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PlotType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartDataSeriesValuesPage : ChartPageBase
    {
        #region Member
        /// <summary>
        /// Supplies the selected series and raises SelectedChartSeriesChanged; it is dereferenced
        /// during construction, so it must not be null.
        /// </summary>
        private ChartPlotDataSeriesListPage _ownerList;

        private ChildPanelHeadingLabel lblValues;
        private TypedValueEditor _valueEditor;
        private TypedValueEditor _valueCaptionEditor;
        private TypedValueEditor _xValueEditor;
        private TypedValueEditor _yValueEditor;
        private TypedValueEditor _yCaptionValueEditor;
        private TypedValueEditor _highValueEditor;
        private TypedValueEditor _lowValueEditor;
        private TypedValueEditor _openValueEditor;
        private TypedValueEditor _closeValueEditor;
        private TypedValueEditor _lowerValueEditor;
        private TypedValueEditor _upperValueEditor;
        private TypedValueEditor _lowerCaptionValueEditor;
        private TypedValueEditor _upperCaptionValueEditor;
        private TypedValueEditor _editorTooltip;
        private TypedValueEditor _editorTooltipFormat;
        private TypedValueEditor _editorSeriesName;
        /// <summary>
        /// Fallback series used whenever the owner list has no selection, so the name and tooltip
        /// editors always have an object to bind to; RebindEditors may also pad this placeholder's
        /// DataValues, which changes only the throwaway series.
        /// </summary>
        private DataSeriesDesigner _stubSeriesDesigner = new DataSeriesDesigner(new DataSeries(), new Chart(), new Plot(), null);
        #endregion

        /// <summary>
        /// InitializeComponent runs before the event subscription, so the handler cannot fire while
        /// the editors are still null.
        /// </summary>
        public ChartDataSeriesValuesPage(DvChartDesigner chartAdorner, ChartPlotDataSeriesListPage ownerList) : base(chartAdorner, "DataSeriesValues_Panel")
        {
            _ownerList = ownerList;
            InitializeComponent();
            _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
        }

        /// <summary>
        /// Every value editor is first bound to a single throwaway DataValue so it can be
        /// constructed; RebindEditors then replaces those bindings with real DataValues entries
        /// before AddControls places the editors on the page.
        /// </summary>
        private void InitializeComponent()
        {
            DataValueDesigner stubDataValue = new DataValueDesigner(new DataValue(), null, null);
            lblValues = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                var selectedSeries = _ownerList.SelectedChartSeries ?? _stubSeriesDesigner;
                lblValues.TabIndex = 0;
                lblValues.Text = ChartDataSmartPanel.GeneralLabelTitle;
                _editorSeriesName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, selectedSeries, "Name");
                _editorTooltip = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ToolTip, selectedSeries.DataToolTip, "Value");
                _editorTooltipFormat = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FormatLabel, selectedSeries.DataToolTip, "Format");

                _valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ValueLabel, stubDataValue, "Value");
                _valueCaptionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ValueCaptionLabel, stubDataValue, "Caption");
                _xValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldXLabel, stubDataValue, "Value");
                _yValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldYLabel, stubDataValue, "Value");
                _yCaptionValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.YValueCaptionLabel, stubDataValue, "Caption");
                _highValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldHighLabel, stubDataValue, "Value");
                _lowValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLowLabel, stubDataValue, "Value");
                _openValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldOpenLabel, stubDataValue, "Value");
                _closeValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldCloseLabel, stubDataValue, "Value");
                _lowerValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldStartLabel, stubDataValue, "Value");
                _upperValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldEndLabel, stubDataValue, "Value");
                _lowerCaptionValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldStartCaption, stubDataValue, "Caption");
                _upperCaptionValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldEndCaption, stubDataValue, "Caption");

                RebindEditors();
                AddControls();
            }
        }

        /// <summary>
        /// A cleared selection is ignored, so the editors keep pointing at the previously selected
        /// series instead of being rebound to the placeholder.
        /// </summary>
        private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            if (_ownerList.SelectedChartSeries != null)
            {
                RebindEditors();
            }
        }

        /// <summary>
        /// Runs once during construction, so the layout reflects the plot type at that moment, and
        /// a later change of plot type does not rebuild it here. Each case adds the editors whose
        /// indexes RebindEditors assigns for the same plot types, plus the shared name and tooltip
        /// editors.
        /// </summary>
        private void AddControls()
        {
            switch (ChartDesigner.SelectedPlot.Component.Type)
            {
                // Point-style plots take two values: an X value, and a Y value with its caption.
                case PlotType.Line:
                case PlotType.Scatter:
                case PlotType.Bubble:
                case PlotType.RadarBubble:
                case PlotType.RadarScatter:
                case PlotType.RadarLine:
                    {
                        Controls.Add(
                         Stack(true,
                            lblValues,
                            _editorSeriesName,
                            _xValueEditor,
                            _yValueEditor,
                            _yCaptionValueEditor,
                            Row(_editorTooltip, _editorTooltipFormat)));
                        break;
                    }
                // Range plots take a lower and an upper value, each with a caption.
                case PlotType.Gantt:
                case PlotType.RangeArea:
                case PlotType.RangeBar:
                case PlotType.RangeColumn:
                    {
                        Controls.Add(
                            Stack(true,
                            lblValues,
                            _editorSeriesName,
                            _lowerValueEditor,
                            _lowerCaptionValueEditor,
                            _upperValueEditor,
                            _upperCaptionValueEditor,
                            Row(_editorTooltip, _editorTooltipFormat)));
                        break;
                    }
                case PlotType.HighLowClose:
                    {
                        Controls.Add(
                            Stack(true,
                            lblValues,
                            _editorSeriesName,
                            _highValueEditor,
                            _lowValueEditor,
                            _closeValueEditor,
                            Row(_editorTooltip, _editorTooltipFormat)));
                        break;
                    }
                // Four-value plots add the open editor between low and close, matching indexes 0
                // to 3 in RebindEditors.
                case PlotType.HighLowOpenClose:
                case PlotType.Candlestick:
                    {
                        Controls.Add(
                            Stack(true,
                            lblValues,
                            _editorSeriesName,
                            _highValueEditor,
                            _lowValueEditor,
                            _openValueEditor,
                            _closeValueEditor,
                            Row(_editorTooltip, _editorTooltipFormat)));
                        break;
                    }
                // Any other plot type uses a single value and its caption.
                default:
                    {
                        Controls.Add(
                            Stack(true,
                            lblValues,
                            _editorSeriesName,
                            _valueEditor,
                            _valueCaptionEditor,
                            Row(_editorTooltip, _editorTooltipFormat)));
                        break;
                    }
            }
        }

        /// <summary>
        /// Binds the name and tooltip editors to the selected series or the placeholder, then binds
        /// the value editors for the current plot type to fixed DataValues indexes. Before binding,
        /// each case pads DataValues with new empty values until it holds as many entries as that
        /// plot family reads, so the indexers below cannot go out of range. The padding goes
        /// through InsertWithNotify, so it changes the series itself, not just the editors.
        /// </summary>
        private void RebindEditors()
        {
            var selectedSeries = _ownerList.SelectedChartSeries ?? _stubSeriesDesigner;
            _editorSeriesName.ComponentProperty = ComponentProperty.Create(selectedSeries, "Name");
            _editorTooltip.ComponentProperty = ComponentProperty.Create(selectedSeries.DataToolTip, "Value");
            _editorTooltipFormat.ComponentProperty = ComponentProperty.Create(selectedSeries.DataToolTip, "Format");

            switch (ChartDesigner.SelectedPlot.Component.Type)
            {
                case PlotType.Gantt:
                case PlotType.RangeArea:
                case PlotType.RangeBar:
                case PlotType.RangeColumn:
                    {
                        // Inserting at index 0 pushes existing values up: if a series has one
                        // value V, a new empty value goes in at index 0 and becomes the lower
                        // value, and V moves to index 1 and becomes the upper value.
                        while (selectedSeries.DataValues.Count < 2)
                            selectedSeries.DataValues.InsertWithNotify(0, selectedSeries.DataValues.CreateDesigner(new DataValue()));

                        _upperValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[1], "Value");
                        _lowerValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[0], "Value");

                        _upperCaptionValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[1], "Caption");
                        _lowerCaptionValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[0], "Caption");
                        break;
                    }
                case PlotType.Line:
                case PlotType.Scatter:
                case PlotType.Bubble:
                case PlotType.RadarBubble:
                case PlotType.RadarScatter:
                case PlotType.RadarLine:
                    {
                        while (selectedSeries.DataValues.Count < 2)
                            selectedSeries.DataValues.InsertWithNotify(0, selectedSeries.DataValues.CreateDesigner(new DataValue()));

                        // Index 0 holds X and index 1 holds Y; only the Y entry's caption is
                        // exposed.
                        _xValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[0], "Value");
                        _yValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[1], "Value");
                        _yCaptionValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[1], "Caption");
                        break;
                    }
                case PlotType.HighLowClose:
                    {
                        // High, low and close read indexes 0, 1 and 2; a series that already has
                        // three or more values is left unchanged and any extra entries are
                        // ignored.
                        while (selectedSeries.DataValues.Count < 3)
                            selectedSeries.DataValues.InsertWithNotify(0, selectedSeries.DataValues.CreateDesigner(new DataValue()));

                        _highValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[0], "Value");
                        _lowValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[1], "Value");
                        _closeValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[2], "Value");
                        break;
                    }
                case PlotType.Candlestick:
                case PlotType.HighLowOpenClose:
                    {
                        // For example, an empty series receives four new values, which become
                        // high, low, open and close in that order.
                        while (selectedSeries.DataValues.Count < 4)
                            selectedSeries.DataValues.InsertWithNotify(0, selectedSeries.DataValues.CreateDesigner(new DataValue()));

                        _highValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[0], "Value");
                        _lowValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[1], "Value");
                        _openValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[2], "Value");
                        _closeValueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[3], "Value");
                        break;
                    }
                default:
                    {
                        // The default case needs only index 0, so padding happens only when the
                        // series has no values at all.
                        while (selectedSeries.DataValues.Count < 1)
                            selectedSeries.DataValues.InsertWithNotify(0, selectedSeries.DataValues.CreateDesigner(new DataValue()));

                        _valueEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[0], "Value");
                        _valueCaptionEditor.ComponentProperty = ComponentProperty.Create(selectedSeries.DataValues[0], "Caption");
                        break;
                    }
            }
        }

        /// <summary>
        /// Fixed context identifier for this page, taken from ChartUserContexts.
        /// </summary>
        public override Guid UserContext
        {
            get { return ChartUserContexts.DvChartDataSeriesValuesPage; }
        }
    }
}
