/*
 * Shows the element name and data output editor for the data series selected in the owning series
 * list page. The page subscribes to the list's selection change and rebinds the editor on each
 * change, and disposing removes that subscription. When no series is selected, the editor is bound
 * to a new empty DataSeries so it still has an object to show.
 */
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartDataSeriesDataOutputPage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;        
        private ChartPlotDataSeriesListPage _ownerList;

        private ElementNameAndOutputEditor _outputEditor;

        public ChartDataSeriesDataOutputPage(DvChartDesigner chartDesigner, ChartPlotDataSeriesListPage ownerList)
            :base(chartDesigner, "DataSeriesDataOutput_Panel")
        {
            _ownerList = ownerList;
            InitializeComponent();
            // The handler is subscribed only after the editor exists, because the handler rebinds
            // it.
            _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
        }

        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                var selectedSeries = HasSeries() ? _ownerList.SelectedChartSeries.Component : CreateDefaultDataSeries();
                _outputEditor = new ElementNameAndOutputEditor(ServiceProvider, selectedSeries, false, false);

                _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
                _headingLabel.Text = ChartData.DataOutput;

                Controls.Add(Stack(true, _headingLabel, _outputEditor)!);
            }
        }

        private void OnSelectedChartSeriesChanged(object? sender, EventArgs e)
        {
            UpdateUI();
        }

        private DataSeries CreateDefaultDataSeries()
        {
            return new DataSeries();
        }

        private bool HasSeries()
        {
            return _ownerList?.SelectedChartSeries != null;
        }

        private void UpdateUI()
        {
            var hasSeries = HasSeries();

            if (hasSeries)
            {
                _outputEditor.RebindComponent(_ownerList?.SelectedChartSeries.Component);
            }
            else
            {
                _outputEditor.RebindComponent(CreateDefaultDataSeries());
            }

            // With no selected series the editor is disabled, so the placeholder series is shown
            // but cannot be edited.
            _outputEditor.Enabled = hasSeries;
        }

        public override Guid UserContext => SmartPanelContexts.DvChartDataSeriesDataOutputPage;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the owner list from calling into this page after it is
                // disposed.
                _ownerList.SelectedChartSeriesChanged -= OnSelectedChartSeriesChanged;
            }
            base.Dispose(disposing);
        }
    }
}
