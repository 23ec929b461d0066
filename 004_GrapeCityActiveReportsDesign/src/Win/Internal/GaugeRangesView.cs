/*
 * Builds the gauge ranges editor page, pairing a list page over the source's Values, shown by
 * Name, with a ChartBindingView for editing bindings.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class GaugeRangesView : EditorPage<ChartBindingModel>
	{
		/// <summary>
		/// data.Fields become the binding view's field choices, and one Values collection feeds
		/// both the page and its list.
		/// </summary>
		public GaugeRangesView(GaugeChartSource data, ControlFactory editors) : base(DataBindingWizardResources.GaugeChartRangesTitle, data.Values, editors, new CollectionListPage<ChartBindingModel>(data.Values, editors, "Name", false), new ChartBindingView(data.Fields, editors), 230, false, DataBindingWizardResources.GaugeChartRangesSubTitle)
		{
		}
	}
}
