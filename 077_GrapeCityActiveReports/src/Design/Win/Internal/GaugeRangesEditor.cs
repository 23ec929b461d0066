/*
 * Sets up the gauge ranges page as a collection editor over the model's range values. Each value
 * is listed by its Name, and the selected one is edited in a ChartValueEditor that offers the
 * model's fields.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class GaugeRangesEditor : CollectionEditor2<GaugeRangeValue>
    {
        public GaugeRangesEditor(GaugeRangeCollectionModel viewModel, ControlFactory control)
            : base(DataBindingWizardResources.GaugeChartRangesTitle, viewModel.Values, control,
                  new ItemsListModel<GaugeRangeValue>(viewModel.Values, control, "Name", false),
                  new ChartValueEditor(viewModel.Fields, control), 230, false, DataBindingWizardResources.GaugeChartRangesSubTitle)
        {
        }
    }
}
