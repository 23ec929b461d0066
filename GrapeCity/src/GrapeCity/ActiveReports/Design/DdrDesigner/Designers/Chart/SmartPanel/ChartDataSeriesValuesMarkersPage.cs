/*
 * Edits the marker type and size of the first data point of the series selected in an owning
 * series list. It also sets whether that series is plotted as a secondary line or point. The page
 * listens to the owner list's SelectedChartSeriesChanged event and rebinds its editors in
 * UpdateUI. UpdateUI raises a suppression counter so that checkbox and radio changes made while
 * syncing are not written back to the series. User changes go through OnUIControlChangedCallback
 * into the series PlotType, and then the plot controls are synced again. DotPlot charts get no
 * marker type editor.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartDataSeriesValuesMarkersPage : ChartPageBase
    {
        private ChildPanelHeadingLabel _labelMarker;
        private TypedValueEditor _markerSize;
        /// <summary>
        /// Left null for DotPlot charts, so every use is guarded by the same chart type check.
        /// </summary>
        private TypedValueEditor _markerType;
        private CheckBoxEx _plotDataAsSecondary;
        private RadioButtonEx _plotDataAsLine;
        private RadioButtonEx _plotDataAsPoint;
        /// <summary>
        /// Nesting counter; while it is above zero, control change events come from code rather
        /// than the user and are ignored.
        /// </summary>
        private int _supressUIUpdates;
        private ChartSeriesListPage _ownerList;
        
        public ChartDataSeriesValuesMarkersPage(ChartDesigner chart, ChartSeriesListPage ownerList)
            : base(chart, "Markers_Panel")
        {
            this._ownerList = ownerList;
            _supressUIUpdates = 0;
            InitializeComponent();
            // InitializeComponent must run first because UpdateUI reads the editors and controls
            // it creates.
            UpdateUI();
        }
        private void InitializeComponent()
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                this._labelMarker = new ChildPanelHeadingLabel(ServiceProvider);
                this._labelMarker.Dock = DockStyle.Top;
                this._labelMarker.TabIndex = 0;
                this._labelMarker.Text = ChartDataSmartPanel.DataMarkers;
                if(Chart.Type != PageReportModel.ChartType.DotPlot)
                    this._markerType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.MarkerType,new Marker(), "Type");
                this._markerSize = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.MarkerSize, new Marker(), "Size");
                this._plotDataAsSecondary = new CheckBoxEx(ServiceProvider);
                this._plotDataAsSecondary.Text = ChartDataSmartPanel.PlotDataAsSecondary;
                this._plotDataAsSecondary.CheckedChanged += OnUIControlChangedCallback;
                this._plotDataAsLine = new RadioButtonEx(ServiceProvider);
                this._plotDataAsLine.Checked = true;
                this._plotDataAsLine.Indentions = 1;
                this._plotDataAsLine.Text = ChartDataSmartPanel.PlotDataAsLine;
                this._plotDataAsLine.CheckedChanged += OnUIControlChangedCallback;
                this._plotDataAsPoint = new RadioButtonEx(ServiceProvider);
                this._plotDataAsPoint.Indentions = 1;
                this._plotDataAsPoint.Text = ChartDataSmartPanel.PlotDataAsPoint;
                this._plotDataAsPoint.CheckedChanged += OnUIControlChangedCallback;
               
                this.Controls.Add(this._labelMarker);
                if (Chart.Type != PageReportModel.ChartType.DotPlot)
                    this.Controls.Add(this._markerType);
                this.Controls.Add(this._markerSize);
                this.Controls.Add(this._plotDataAsSecondary);
                this.Controls.Add(this._plotDataAsLine);
                this.Controls.Add(this._plotDataAsPoint);
                this.ComponentsToDispose.Add(new StackLayoutManager(this, this.ServiceProvider));
                
                this._ownerList.SelectedChartSeriesChanged += this.OnSelectedChartSeriesChanged;
            }
        }
        /// <summary>
        /// Maps the plot controls to a PlotType: an unchecked secondary box gives Auto, a checked
        /// one gives Line or Point by the radio; e.g. checking secondary while the line radio has
        /// its initial checked state sets Line.
        /// </summary>
        private void OnUIControlChangedCallback(object sender, EventArgs e)
        {
            // Ignores changes raised while UpdateUI is syncing the controls.
            if (this._supressUIUpdates > 0)
                return;
            if (this._ownerList.SelectedChartSeries == null)
                return;
            
            ChartSeriesPlotType plot;
            if (this._plotDataAsSecondary.Checked)
                plot = this._plotDataAsLine.Checked 
                    ? ChartSeriesPlotType.Line 
                    : ChartSeriesPlotType.Point;
            else
                plot = ChartSeriesPlotType.Auto;

            // Writes only on a real change, then re-syncs so the radios' enabled state follows the
            // checkbox.
            if(plot != this._ownerList.SelectedChartSeries.PlotType)
            {
                this._ownerList.SelectedChartSeries.PlotType = plot;
                UpdatePlotTypeControls();
            }
        }
        /// <summary>
        /// Copies the selected series' PlotType into the controls; with no selection it clears and
        /// disables them, and a series without data points leaves them as they were.
        /// </summary>
        private void UpdatePlotTypeControls()
        {
            if (this._ownerList.SelectedChartSeries == null)
            {
                this._plotDataAsSecondary.Checked = false;
                this._plotDataAsLine.Enabled = false;
                this._plotDataAsPoint.Enabled = false;
                return;
            }
           
            
            if (this._ownerList.SelectedChartSeries.DataPoints != null && this._ownerList.SelectedChartSeries.DataPoints.Count > 0)
            {
                // Any PlotType other than Auto shows as secondary, and the radios can be used only
                // then.
                this._plotDataAsSecondary.Checked = this._ownerList.SelectedChartSeries.PlotType != ChartSeriesPlotType.Auto;
                this._plotDataAsLine.Enabled = this._plotDataAsSecondary.Checked;
                this._plotDataAsPoint.Enabled = this._plotDataAsSecondary.Checked;
                

                // When not secondary the radios keep their previous checked state.
                if (this._plotDataAsSecondary.Checked)
                {
                    this._plotDataAsLine.Checked = ChartSeriesPlotType.Line == this._ownerList.SelectedChartSeries.PlotType;
                    this._plotDataAsPoint.Checked = ChartSeriesPlotType.Point == this._ownerList.SelectedChartSeries.PlotType;
                }
            }
        }
        private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
        private void UpdateUI()
        {
            // The counter is restored in finally, so an exception while binding cannot leave user
            // edits suppressed.
            this._supressUIUpdates++;
            try
            {
                UpdatePlotTypeControls();

                if (this._ownerList.SelectedChartSeries == null)
                {
                    // With no selection the editors bind to fresh Marker instances, so edits reach
                    // no series.
                    if (Chart.Type != PageReportModel.ChartType.DotPlot)
                            this._markerType.ComponentProperty = ComponentProperty.Create(new Marker(), "Type");
                    this._markerSize.ComponentProperty = ComponentProperty.Create(new Marker(), "Size");
                  
                }
                else
                {
                    if (this._ownerList.SelectedChartSeries.DataPoints != null && this._ownerList.SelectedChartSeries.DataPoints.Count > 0)
                    {
                        // Only the first data point's Marker is bound; a series without data
                        // points keeps the previous bindings.
                        DesignDataPoint dataPoint = this._ownerList.SelectedChartSeries.DataPoints[0];
                        if (Chart.Type != PageReportModel.ChartType.DotPlot)
                                this._markerType.ComponentProperty = ComponentProperty.Create(dataPoint.Marker, "Type");
                        this._markerSize.ComponentProperty = ComponentProperty.Create(dataPoint.Marker, "Size");
                       
                    }
                    
                }
            }
            finally
            {
                this._supressUIUpdates--;
            }
        }
        public override Guid UserContext
        {
            get { return SmartPanelContexts.ChartDataValuesSPDataMarkersContext; }
        }
    }
}
