/*
 * Hosts a series-values edit control that follows the series selected in the owner list. On every
 * selection change the control receives the static member and the series, and its UI controls are
 * refreshed each time the page becomes active.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartDataSeriesValuesEditPage : ChartPageBase
    {
        private ChartSeriesValuesEditControl seriesValuesEditControl;
        private ChartSeriesListPage _ownerList;

        public ChartDataSeriesValuesEditPage(ChartDesigner designer, ChartSeriesListPage ownerList): base(designer, nameof(ChartDataSmartPanel.Edit_Panel))
        {
            _ownerList = ownerList;
            InitializeComponent();
            // The static member is set before the series, in the same order as in
            // OnSelectedChartSeriesChanged.
            seriesValuesEditControl.CurrentDesignStaticMember = _ownerList.SelectedSeriesStaticMember;
            seriesValuesEditControl.CurrentSeries = _ownerList.SelectedChartSeries;
        }

        private void InitializeComponent()
        {
            seriesValuesEditControl = new ChartSeriesValuesEditControl(ChartDesigner!)
            {
                Dock = DockStyle.Fill
            };
            Controls.Add(seriesValuesEditControl);
            _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
            
        }

        private void OnSelectedChartSeriesChanged(object? sender, EventArgs e)
        {
            // Skips reassignment when the selected series has not changed, so the control is not
            // reloaded with the same series.
            if (seriesValuesEditControl.CurrentSeries != _ownerList.SelectedChartSeries)
            {
                seriesValuesEditControl.CurrentDesignStaticMember = _ownerList.SelectedSeriesStaticMember;
                seriesValuesEditControl.CurrentSeries = _ownerList.SelectedChartSeries;
            }
        }

        public override Guid UserContext => SmartPanelContexts.ChartDataSPValuesContext;

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // Refreshes only when the page is shown, not when it is hidden.
            if(IsActive)
            {
                seriesValuesEditControl.RefreshUIControls();
            }
        }
    }
}
