/*
 * A page that lists gauge ranges by Name, with a GaugeRangeEditor for the selected range, under
 * the gauge ranges title and subtitle.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.Chart.GaugeChart
{
	internal class GaugeRangesPage : CollectionItemsPage<GaugeRangeViewModel>
	{
		public GaugeRangesPage(GaugeRangesViewModel viewModel, DataWizardUiFactory ui) : 
			base(DataBindingWizardResources.GaugeChartRangesTitle, viewModel.Values, ui, new CollectionItemsPanel<GaugeRangeViewModel>(viewModel.Values, ui, "Name", false), 
				new GaugeRangeEditor(viewModel.Fields, ui), 230, subTitle: DataBindingWizardResources.GaugeChartRangesSubTitle)
		{
		}
	}
}
