/*
 * Edits the navigation action of the series selected in the owning data series list page and
 * follows that list's selection changes. The editor gets a DesignAction over the series' Action.
 * It gets one over a new empty Action when there is no series or the series has no action. The
 * subscription made in the constructor is removed on dispose.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartPlotDataSeriesValuesActionPage : ChartPageBase
    {
        private ActionEditor _actionEditor;
        private readonly ChartPlotDataSeriesListPage _ownerList;
        private ChildPanelHeadingLabel _headingLabel;

        public ChartPlotDataSeriesValuesActionPage(DvChartDesigner chartDesigner, ChartPlotDataSeriesListPage ownerList)
            :base(chartDesigner, "DataSeriesAction_Panel")
        {
            _ownerList = ownerList;
            InitializeComponent();
            _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
        }

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
                
            var initialValue = _ownerList?.SelectedChartSeries?.Component?.Action == null 
                ? CreateDefautlDesignAction() : new DesignAction(Chart, _ownerList.SelectedChartSeries.Component.Action);

            _actionEditor = new ActionEditor(ServiceProvider, initialValue, false);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = ChartData.ChartSeriesValuesNavigationHeader;
                Controls.Add(Stack(true, _headingLabel, _actionEditor)!);
            }
        }

        private void OnSelectedChartSeriesChanged(object? sender, EventArgs e)
        {
            UpdateUI();
        }

        private DesignAction CreateDefautlDesignAction()
        {
            return new DesignAction(Chart, new Action());
        }

        private void UpdateUI()
        {
            var series = _ownerList.SelectedChartSeries;
            var hasSeries = series != null;

            _actionEditor.SetAction(series?.Component?.Action != null ? new DesignAction(Chart, series.Component.Action) : CreateDefautlDesignAction());
            // Enabled depends on whether a series is selected, not on whether it has an action, so
            // a selected series with a null Action gets an enabled editor that shows a new empty
            // Action.
            _actionEditor.Enabled = hasSeries;
        }

        public override Guid UserContext => SmartPanelContexts.DvChartDataSeriesActionPage;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _ownerList.SelectedChartSeriesChanged -= OnSelectedChartSeriesChanged;
            }
            base.Dispose(disposing);
        }
    }
}
