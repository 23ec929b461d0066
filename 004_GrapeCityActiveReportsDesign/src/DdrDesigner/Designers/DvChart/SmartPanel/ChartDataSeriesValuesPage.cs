/*
 * Edits the name, tooltip, tooltip format and data values of the data series selected in the
 * owning series list page, with one labeled editor per field. Every editor is created once in
 * InitializeComponent. RebindEditors then points each editor at a property of the selected series,
 * or of a placeholder series when nothing is selected. AddControls lays out only the editors that
 * the selected plot's type uses. Before binding, RebindEditors pads the series' DataValues so that
 * type's fixed slots exist. The owner list must be assigned before InitializeComponent runs,
 * because both the initial editors and the rebinding read its selection.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using PlotType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Displays chart data series values
    /// </summary>
    internal class ChartDataSeriesValuesPage : ChartPageBase
    {

        #region controls

        ChildPanelHeadingLabel lblValues;
        /// <summary>
        /// Editors exist for every plot type, but AddControls places only the subset that the plot
        /// type needs, and RebindEditors binds only that same subset.
        /// </summary>
        TypedValueEditor _editorSeriesName;
        TypedValueEditor _editorTooltip;
        TypedValueEditor _editorTooltipFormat;
        TypedValueEditor _valueEditor;
        TypedValueEditor _valueCaptionEditor;
        TypedValueEditor _xValueEditor;
        TypedValueEditor _yValueEditor;
        TypedValueEditor _yCaptionValueEditor;
        TypedValueEditor _highValueEditor;
        TypedValueEditor _lowValueEditor;
        TypedValueEditor _openValueEditor;
        TypedValueEditor _closeValueEditor;
        TypedValueEditor _lowerValueEditor;
        TypedValueEditor _upperValueEditor;
        TypedValueEditor _lowerCaptionValueEditor;
        TypedValueEditor _upperCaptionValueEditor;
        #endregion

        /// <summary>
        /// Placeholder series with its own empty chart and plot, used as the editing target while
        /// the owner list has no selected series. RebindEditors can add data values to it just as
        /// it does to a real series.
        /// </summary>
        DataSeriesDesigner _stubSeriesDesigner = new DataSeriesDesigner(new DataSeries(), new global::GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart(), new Plot(), null);

        ChartPlotDataSeriesListPage _ownerList;

        /// <summary>
        /// The page subscribes to the owner's selection changes only after InitializeComponent, so
        /// the first binding comes from the direct RebindEditors call there.
        /// </summary>
        public ChartDataSeriesValuesPage(DvChartDesigner designer, ChartPlotDataSeriesListPage owningList) : base(designer, "DataSeriesValues_Panel")
        {
            _ownerList = owningList;
            InitializeComponent();

            _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
        }

        /// <summary>
        /// The value editors first target a throwaway DataValueDesigner, and several of them share
        /// the property name Value. RebindEditors sets their real targets before AddControls lays
        /// them out.
        /// </summary>
        private void InitializeComponent()
        {
           const string dataValue = "Value";
            var plot = new DataValue();
            DataValueDesigner plotWrapper = new DataValueDesigner(plot, null, null);
            lblValues = new ChildPanelHeadingLabel(ServiceProvider);
            using (new Controls.SuspendLayoutTransaction(this))
            {
                var chartSeries = _ownerList.SelectedChartSeries ?? _stubSeriesDesigner;
                lblValues.TabIndex = 0;
                lblValues.Text = ChartDataSmartPanel.GeneralLabelTitle;
                _editorSeriesName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, chartSeries, nameof(DataSeriesDesigner.Name));
                _editorTooltip = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ToolTip, chartSeries.DataToolTip, nameof(DataToolTipDesigner.Value));
                _editorTooltipFormat = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FormatLabel, chartSeries.DataToolTip, nameof(DataToolTipDesigner.Format));
                _valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ValueLabel, plotWrapper, dataValue);
                _valueCaptionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ValueCaptionLabel, plotWrapper, nameof(DataValueDesigner.Caption));
                _xValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldXLabel, plotWrapper, dataValue);
                _yValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldYLabel, plotWrapper, dataValue);
                _yCaptionValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.YValueCaptionLabel, plotWrapper, nameof(DataValueDesigner.Caption));
                _highValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldHighLabel, plotWrapper, dataValue);
                _lowValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLowLabel, plotWrapper, dataValue);
                _openValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldOpenLabel, plotWrapper, dataValue);
                _closeValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldCloseLabel, plotWrapper, dataValue);
                _lowerValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldStartLabel, plotWrapper, dataValue);
                _upperValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldEndLabel, plotWrapper, dataValue);
                _lowerCaptionValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldStartCaption, plotWrapper, nameof(DataValueDesigner.Caption));
                _upperCaptionValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldEndCaption, plotWrapper, nameof(DataValueDesigner.Caption));

                RebindEditors();
                AddControls();
            }
        }

        private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            // When the selection becomes null, the editors stay bound to the previously selected
            // series instead of switching to the placeholder.
            if (_ownerList.SelectedChartSeries != null)
            {
                RebindEditors();
            }
        }

        void AddControls()
        {
            // The layout is chosen from the plot type once, at construction. Each branch matches a
            // branch in RebindEditors that binds the same editors.
            switch (ChartDesigner.SelectedPlot.Component.Type)
            {
                case PlotType.Point:
                case PlotType.Bubble:
                case PlotType.Radar:
                case PlotType.RadarFillArea:
                case PlotType.RadarLine:
                case PlotType.RadarMarker:
                    Controls.Add(Stack(true, lblValues, _editorSeriesName, _xValueEditor, _yValueEditor, _yCaptionValueEditor, Row(_editorTooltip, _editorTooltipFormat)));
                    break;
                case PlotType.BoxWhisker:
                case PlotType.Range:
                case PlotType.RangeBar:
                case PlotType.RangeColumn:
                    Controls.Add(Stack(true, lblValues, _editorSeriesName, _lowerValueEditor, _lowerCaptionValueEditor, _upperValueEditor, _upperCaptionValueEditor, Row(_editorTooltip, _editorTooltipFormat)));
                    break;
                case PlotType.HighLowClose:
                    Controls.Add(Stack(true, lblValues, _editorSeriesName, _highValueEditor, _lowValueEditor, _closeValueEditor, Row(_editorTooltip, _editorTooltipFormat)));
                    break;
                case PlotType.Candlestick:
                case PlotType.OpenHighLowClose:
                    Controls.Add(Stack(true, lblValues, _editorSeriesName, _highValueEditor, _lowValueEditor, _openValueEditor, _closeValueEditor, Row(_editorTooltip, _editorTooltipFormat)));
                    break;
                default:
                    Controls.Add(Stack(true, lblValues, _editorSeriesName, _valueEditor, _valueCaptionEditor, Row(_editorTooltip, _editorTooltipFormat)));
                    break;
            }
        }

        /// <summary>
        /// Points the three series-level editors at the current series, then binds the value
        /// editors to fixed positions in DataValues according to the plot type.
        /// </summary>
        void RebindEditors()
        {
            var ser = _ownerList.SelectedChartSeries ?? _stubSeriesDesigner;
            _editorSeriesName.ComponentProperty = ComponentProperty.Create(ser, nameof(DataSeriesDesigner.Name));
            _editorTooltip.ComponentProperty = ComponentProperty.Create(ser.DataToolTip, nameof(DataToolTipDesigner.Value));
            _editorTooltipFormat.ComponentProperty = ComponentProperty.Create(ser.DataToolTip, nameof(DataToolTipDesigner.Format));
            const string dataValue = "Value";
            switch (ChartDesigner.SelectedPlot.Component.Type)
            {
                case PlotType.Point:
                case PlotType.Bubble:
                case PlotType.Radar:
                case PlotType.RadarFillArea:
                case PlotType.RadarLine:
                case PlotType.RadarMarker:
                    // Missing slots are inserted at index 0, which shifts existing values up. For
                    // example, a Point series holding one value X gets a new empty value at 0, so
                    // X becomes the Y value at index 1 and the X editor starts empty.
                    while (ser.DataValues.Count < 2)
                        ser.DataValues.InsertWithNotify(0, ser.DataValues.CreateDesigner(new DataValue()));
                    _xValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[0], dataValue);
                    _yValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[1], dataValue);
                    _yCaptionValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[1], nameof(DataValueDesigner.Caption));
                    break;
                case PlotType.BoxWhisker:
                case PlotType.Range:
                case PlotType.RangeBar:
                case PlotType.RangeColumn:
                    // Index 0 holds the lower (start) value and index 1 the upper (end) value, and
                    // each has its own caption editor.
                    while (ser.DataValues.Count < 2)
                        ser.DataValues.InsertWithNotify(0, ser.DataValues.CreateDesigner(new DataValue()));

                    _upperValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[1], dataValue);
                    _lowerValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[0], dataValue);
                    _upperCaptionValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[1], nameof(DataValueDesigner.Caption));
                    _lowerCaptionValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[0], nameof(DataValueDesigner.Caption));
                    break;
                case PlotType.HighLowClose:
                    // Three slots are required: high, low and close at indices 0, 1 and 2. No
                    // caption editors are bound for this type.
                    while (ser.DataValues.Count < 3)
                        ser.DataValues.InsertWithNotify(0, ser.DataValues.CreateDesigner(new DataValue()));

                    _highValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[0], dataValue);
                    _lowValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[1], dataValue);
                    _closeValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[2], dataValue);
                    break;
                case PlotType.Candlestick:
                case PlotType.OpenHighLowClose:
                    // Four slots map to high, low, open and close at indices 0 to 3. If two values
                    // already exist, two empties are inserted in front and the old values move to
                    // indices 2 and 3.
                    while (ser.DataValues.Count < 4)
                        ser.DataValues.InsertWithNotify(0, ser.DataValues.CreateDesigner(new DataValue()));

                    _highValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[0], dataValue);
                    _lowValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[1], dataValue);
                    _openValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[2], dataValue);
                    _closeValueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[3], dataValue);
                    break;
                default:
                    // Any other plot type needs a single value, whose Value and Caption editors
                    // both bind to index 0.
                    while (ser.DataValues.Count < 1)
                        ser.DataValues.InsertWithNotify(0, ser.DataValues.CreateDesigner(new DataValue()));
                    _valueEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[0], dataValue);
                    _valueCaptionEditor.ComponentProperty = ComponentProperty.Create(ser.DataValues[0], nameof(DataValueDesigner.Caption));
                    break;
            }
        }

        public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartDataSeriesValuesPage;
    }
}
