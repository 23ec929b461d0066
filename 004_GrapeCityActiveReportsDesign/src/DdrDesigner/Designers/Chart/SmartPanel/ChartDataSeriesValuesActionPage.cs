/*
 * Edits the action of the series selected in the owning series list page, through an action editor
 * placed under a heading label. The page subscribes to the list's selection event. On each change,
 * UpdateUI rebinds the editor to the first data point of that series and its Action. With no
 * selection, it binds the editor to a fresh blank action on the chart.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartDataSeriesValuesActionPage : ChartPageBase
    {
        public ChartDataSeriesValuesActionPage(ChartDesigner designer, ChartSeriesListPage ownerList)
            : base(designer, "SeriesValues_Panel")
        {
            _ownerList = ownerList;
            InitializeComponent();
            // Running once here makes the editor show whatever series is already selected before
            // any change event fires.
            UpdateUI();
        }

        void InitializeComponent()
        {
            this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            this._actionEditor = new ActionEditor(ServiceProvider, new DesignAction(Chart, new PageReportModel.Action()), false);

            using (new Controls.SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                _headingLabel.Text = ChartDataSmartPanel.ChartSeriesValuesNavigationHeader;
                Controls.Add(_headingLabel);
                Controls.Add(_actionEditor);

                _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
            }
        }

        void OnSelectedChartSeriesChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            if (_ownerList.SelectedChartSeries == null)
            {
                _actionEditor.SetAction(new DesignAction(Chart, new PageReportModel.Action()));
                return;
            }

            // A selected series with no data points, or with a null first point, leaves the editor
            // bound to whatever it showed before.
            if (IsSelectedChartSeriesValid)
            {
                // Only the first data point's action is edited, whatever the series' point count.
                DesignDataPoint dataPoint = _ownerList.SelectedChartSeries.DataPoints[0];
                _actionEditor.SetAction(new DesignAction(Chart.Site, dataPoint, dataPoint.Action));
            }
        }

        bool IsSelectedChartSeriesValid
        {
            get
            {
                return _ownerList.SelectedChartSeries != null && 
                    _ownerList.SelectedChartSeries.DataPoints != null &&
                    _ownerList.SelectedChartSeries.DataPoints.Count > 0 &&
                    _ownerList.SelectedChartSeries.DataPoints[0] != null;
            }
        }

        public override Guid UserContext { get { return SmartPanelContexts.ChartDataSeriesGroupsSPDataOutputContext; } }
    }
}
