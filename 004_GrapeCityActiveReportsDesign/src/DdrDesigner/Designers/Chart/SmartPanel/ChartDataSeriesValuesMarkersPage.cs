/*
 * Edits the selected series' marker type and size through its first data point's Marker, plus the
 * series' secondary plot type. UpdateUI binds the marker editors and sets the plot type check
 * boxes from the model. OnUIControlChangedCallback writes the check boxes back to the series'
 * PlotType. The counter _supressUIUpdates is raised during UpdateUI so the callback ignores
 * changes made while the controls are being filled. The marker type editor is never rebound for
 * Gantt charts.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartDataSeriesValuesMarkersPage : ChartPageBase
    {
        public ChartDataSeriesValuesMarkersPage(ChartDesigner designer, ChartSeriesListPage ownerList)
            : base(designer, "Markers_Panel")
        {
            _ownerList = ownerList;
            _supressUIUpdates = 0;
            InitializeComponent();

            UpdateUI();
        }

        void OnUIControlChangedCallback(object sender, EventArgs e)
        {
            // A nonzero counter means UpdateUI is filling the controls, so nothing is written back
            // to the model.
            if (_supressUIUpdates > 0) return;

            var series = _ownerList.SelectedChartSeries;
            if (series == null) return;

            ChartSeriesPlotType plotType;
            // Secondary unchecked gives Auto; secondary checked gives Line if the line option is
            // checked, otherwise Point.
            if (_plotDataAsSecondary.Checked)
                plotType = _plotDataAsLine.Checked ? ChartSeriesPlotType.Line : ChartSeriesPlotType.Point;
            else
                plotType = ChartSeriesPlotType.Auto;
            // PlotType is written only on a real change, after which the controls are resynced so
            // the line and point options' enabled state follows the new value.
            if (plotType != _ownerList.SelectedChartSeries.PlotType)
            {
                _ownerList.SelectedChartSeries.PlotType = plotType;
                UpdatePlotTypeControls();
            }
        }

        void UpdatePlotTypeControls()
        {
            var series = _ownerList.SelectedChartSeries;
            if (series == null)
            {
                _plotDataAsSecondary.Checked = false;
                _plotDataAsLine.Enabled = _plotDataAsPoint.Enabled = false;
                return;
            }

            // A series without data points leaves the check boxes as they were.
            if (series.DataPoints != null && series.DataPoints.Count > 0)
            {
                // Any PlotType other than Auto counts as plotted as secondary, which enables the
                // line and point options.
                _plotDataAsSecondary.Checked = series.PlotType != ChartSeriesPlotType.Auto;
                _plotDataAsLine.Enabled = _plotDataAsPoint.Enabled = _plotDataAsSecondary.Checked;
                if (_plotDataAsSecondary.Checked)
                {
                    _plotDataAsLine.Checked = ChartSeriesPlotType.Line == series.PlotType;
                    _plotDataAsPoint.Checked = ChartSeriesPlotType.Point == series.PlotType;
                }
            }
        }
		
        void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            // A counter rather than a flag lets nested UpdateUI calls each undo only their own
            // increment. The finally block keeps it balanced on the early return and on
            // exceptions.
            ++ _supressUIUpdates;
            try
            {
                UpdatePlotTypeControls();

                // With no selection, both marker editors are bound to new detached Marker objects.
                if (_ownerList.SelectedChartSeries == null)
                {
                    // Gantt charts skip the marker type binding in both branches.
                    if (Chart.Type != ChartType.Gantt)
                        _markerType.ComponentProperty = ComponentProperty.Create(new Marker(), "Type");
                    _markerSize.ComponentProperty = ComponentProperty.Create(new Marker(), "Size");
                    return;
                }

                if (_ownerList.SelectedChartSeries.DataPoints != null && _ownerList.SelectedChartSeries.DataPoints.Count > 0 )
                {
                    DesignDataPoint dataPoint = _ownerList.SelectedChartSeries.DataPoints[0];

                    if (Chart.Type != ChartType.Gantt)
                        _markerType.ComponentProperty = ComponentProperty.Create(dataPoint.Marker, "Type");
                    _markerSize.ComponentProperty = ComponentProperty.Create(dataPoint.Marker, "Size");
                }
            }
            finally
            {
                -- _supressUIUpdates;
            }
        }

        public override Guid UserContext { get { return SmartPanelContexts.ChartDataValuesSPDataMarkersContext; } }
    }
}
