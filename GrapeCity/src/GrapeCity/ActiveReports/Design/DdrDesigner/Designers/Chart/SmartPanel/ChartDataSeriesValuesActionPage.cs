/*
 * Edits the action of the first data point of the series selected in the owner list. The page
 * refreshes whenever that selection changes. When no series is selected, the editor gets a new
 * empty action on the chart, so it never shows the previous series' settings.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartDataSeriesValuesActionPage : ChartPageBase
    {
        ActionEditor _actionEditor;
        ChartSeriesListPage _ownerList;
        ChildPanelHeadingLabel _headingLabel;

        /// <summary>
        /// UpdateUI runs after InitializeComponent, because it needs the editor that
        /// InitializeComponent creates.
        /// </summary>
        public ChartDataSeriesValuesActionPage(ChartDesigner designer, ChartSeriesListPage ownerList): base(designer, nameof(ChartDataSmartPanel.SeriesValues_Panel))
        {
            _ownerList = ownerList;
            InitializeComponent();
            UpdateUI();
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _actionEditor = new ActionEditor(ServiceProvider, new DesignAction(Chart, new PageReportModel.Action()), false);
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                _headingLabel.Text = ChartDataSmartPanel.ChartSeriesValuesNavigationHeader;
                Controls.Add(_headingLabel);
                Controls.Add(_actionEditor);
                _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
            }
        }

        private void OnSelectedChartSeriesChanged(object? sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// If a series is selected but has no usable first data point, the editor keeps whatever
        /// action it showed before.
        /// </summary>
        private void UpdateUI()
        {
            if (_ownerList.SelectedChartSeries == null)
            {
                _actionEditor.SetAction(new DesignAction(Chart, new PageReportModel.Action()));
                return;
            }

            if (IsSelectedChartSeriesValid)
            {
                // The action is taken from the first data point only. For a series with 3 data
                // points, index 0 is the one edited.
                DesignDataPoint dataPoint = _ownerList.SelectedChartSeries!.DataPoints![0]!;
                _actionEditor.SetAction(new DesignAction(Chart.Site!, dataPoint, dataPoint.Action));
            }
        }

        /// <summary>
        /// True only when the series exists and its DataPoints list is non-null, non-empty and has
        /// a non-null first entry.
        /// </summary>
        private bool IsSelectedChartSeriesValid
        {
            get
            {
                return _ownerList.SelectedChartSeries != null && _ownerList.SelectedChartSeries.DataPoints != null &&
                    _ownerList.SelectedChartSeries.DataPoints.Count > 0 && _ownerList.SelectedChartSeries.DataPoints[0] != null;
            }
        }

        public override Guid UserContext => SmartPanelContexts.ChartDataSeriesGroupsSPDataOutputContext;
    }
}
