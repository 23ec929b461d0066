/*
 * A page that lists chart values by their Caption, next to an editor for the selected value. Gauge
 * plots get their own title, and the type of view model decides which editor is built.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.Chart
{
	internal class ChartValuesPage<TViewModel> : CollectionItemsPage<TViewModel>
		where TViewModel : ChartValueBaseViewModel
	{
		public ChartValuesPage(ChartValuesViewModel<TViewModel> viewModel, DataWizardUiFactory ui, DvChartTemplateType plotType)
			: base(plotType != DvChartTemplateType.Gauge ? DataBindingWizardResources.ChartValuesTitle : DataBindingWizardResources.ChartGaugeValuesTitle,
				viewModel.Values, ui,
				new CollectionItemsPanel<TViewModel>(viewModel.Values, ui, "Caption", false),
				GetItemEditor<CollectionItemEditor<TViewModel>>(viewModel.Fields, ui), 
				230)
		{ }

		/// <summary>
		/// This returns a ChartStartEndValueEditor only when TViewModel is exactly
		/// ChartStartEndValueViewModel, and a ChartSimpleValueEditor otherwise. The "as" cast gives
		/// null if that editor isn't a TEditor.
		/// </summary>
		private static TEditor GetItemEditor<TEditor>(ISchemaField[] fields, DataWizardUiFactory ui) where TEditor : CollectionItemEditor<TViewModel>
		{
			if (typeof(TViewModel) == typeof(ChartStartEndValueViewModel))
				return new ChartStartEndValueEditor(fields, ui) as TEditor;
			return new ChartSimpleValueEditor(fields, ui) as TEditor;
		}
	}
}
