using System.Data.Common;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents the UI for gauge chart ranges.
	/// </summary>
	internal class GaugeChartRangesEditor : CollectionEditorBase2<GaugeRangeValue>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GaugeChartRangesEditor"/> class.
		/// </summary>
		/// <param name="viewModel">The view model.</param>
		/// <param name="ui">The UI.</param>
		public GaugeChartRangesEditor(GaugeRangesModel viewModel, DesignControlFactory ui) 
			: base(DataBindingWizardResources.GaugeChartRangesTitle, viewModel.Values, ui, new CollectionListAdapter<GaugeRangeValue>(viewModel.Values, ui, "Name", false), new ChartBindingPanel(viewModel.Fields, ui), 230, false, DataBindingWizardResources.GaugeChartRangesSubTitle)
		{
		}
	}
}
