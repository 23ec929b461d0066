using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents a view for editing the template for a group of DvChart series.
	/// </summary>
	/// <typeparam name="T0">The type of series editor ViewModel.</typeparam>
	/// <seealso cref="RangeFieldEditor" />
	/// <seealso cref="FieldAggregateEditor" />
	internal class ChartValuesEditor<T0> : EditorPage<T0>
		where T0 : CaptionedViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChartValuesEditor{T0}" /> class.
		/// </summary>
		/// <param name="model">Chart series group ViewModel.</param>
		/// <param name="controlFactory">Control factory.</param>
		/// <param name="chartType">Chart type.</param>
		public ChartValuesEditor(ChartValueItem<T0> model, ControlFactory controlFactory, DvChartTemplateType chartType)
			:
			base(
				chartType == DvChartTemplateType.Gauge
				?  DataBindingWizardResources.ChartGaugeValuesTitle
				: DataBindingWizardResources.ChartValuesTitle,
				model.Values,
				controlFactory,
				new CollectionListPage<T0>(model.Values, controlFactory, nameof(CaptionedViewModel.Caption), false),
				GetItemEditor<ViewModelHostBase<T0>>(model.Fields, controlFactory),
				230,
				false,
				null)
		{
		}

		/// <summary>
		/// Range values of type BarPlotValues get the start/end editor; every other value type gets
		/// the field and aggregate editor. The cast yields null if the editor does not match
		/// TEditor.
		/// </summary>
		private static TEditor GetItemEditor<TEditor>(ISchemaField[] fields, ControlFactory controlFactory)
			where TEditor : ViewModelHostBase<T0>
		{
			// This compares exact types, so a type derived from BarPlotValues still gets the
			// aggregate editor.
			if (typeof(T0) == typeof(BarPlotValues))
				return new RangeFieldEditor(fields, controlFactory) as TEditor;
			return new FieldAggregateEditor(fields, controlFactory) as TEditor;
		}
	}
}
