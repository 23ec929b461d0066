/*
 * Lists the selected plot's data series and hosts one child smart panel containing the per-series
 * pages. Whenever the list selection changes, the editor forwards the selected item to the list
 * page, which raises the event those pages react to. The first series, or null for an empty
 * collection, is selected on construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DS.Documents.Imaging;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal sealed class ChartPlotDataSeriesCollectionEditor :
        SortableCollectionEditor<DataSeries, DataSeriesDesigner>
    {
        private SmartPanelControl _childPanel;
        private readonly ChartPlotDataSeriesListPage _page;
        private readonly DvChartDesigner _chartDesigner;

        public ChartPlotDataSeriesCollectionEditor(IServiceProvider serviceProvider, DesignCollection<DataSeries, DataSeriesDesigner> collection,
            ChartPlotDataSeriesListPage page, DvChartDesigner chartDesigner)
            : base(serviceProvider, collection)
        {
            _page = page;
            _chartDesigner = chartDesigner;
            // This presets the selection, so pages constructed afterwards already find a series
            // and build their editors immediately.
            _page.SetSelectedDataSeries(_chartDesigner.SelectedPlot.DataSeries.FirstOrDefault());
        }

        public Guid UserContext
        {
            // This delegates to the page of the current wizard step. It requires CreateItemEditors
            // to have run, since _childPanel is assigned only there.
            get { return _childPanel.WizardGroup.CurrentStep.Page.UserContext; }
        }

        protected override IEnumerable<Control> CreateItemEditors()
        {
            _childPanel = new SmartPanelControl(ServiceProvider);
            // The child panel's pages receive the list page, so they can subscribe to its
            // selection changes.
            _childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildSeriesValuesChildSmartPanel(_page, _chartDesigner);
            _childPanel.Style = SmartPanelStyle.DocumentView;
            _childPanel.Height = 650;
            // The panel starts disabled when the plot has no series.
            _childPanel.Enabled = _chartDesigner.SelectedPlot.DataSeries.Count > 0;
            return new SingleControlEnumerable<Control>(_childPanel);
        }
        
        protected override void OnUpdateItemEditors(DataSeriesDesigner selectedItem)
        {
            // The panel is disabled for a null selection. The list page is updated before the base
            // call, so the dependent pages rebind before base handling runs.
            _childPanel.Enabled = selectedItem != null;
            _page.SetSelectedDataSeries(selectedItem);
            base.OnUpdateItemEditors(selectedItem);
        }
    }
}
