/*
 * Turns the wizard model's values of the Default value type into gauge pointers and a gauge label;
 * values of any other type are ignored by both methods.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.CustomChartSettingsBuilders.GaugeCustomSettingsBuilder
{
	internal class GuagePointersBuilder
	{
		private readonly ChartWizardModel _model;

		public GuagePointersBuilder(ChartWizardModel model)
		{
			_model = model;
		}

		internal IEnumerable<Pointer> BuildPointers()
		{
			// The list is built once so that the count check and the loop see the same values.
			List<ChartValueBaseModel> values = _model.ValuesSettings.Values.Where(x => x.ValueType == ChartValueType.Default).ToList();
			
			// With no default values, the sequence yields a single null element instead of being
			// empty.
			if (values.Count == 0) yield return null;

			foreach (var value in values)
			{
				// Because of the as cast, GetExpressionValue receives null for a value that is not
				// a ChartSimpleValueModel.
				yield return new Pointer
					{ End = SimpleChartPlotValues.GetExpressionValue(value as ChartSimpleValueModel) };
			}
		}

		internal CustomLabel BuildLabel()
		{
			var values = _model.ValuesSettings.Values.Where(x => x.ValueType == ChartValueType.Default);
			if (!values.Any()) return new CustomLabel();

			var label = new CustomLabel()
			{
				OffsetY = UnitConverter.ConvertToGlobalUnits(new Length(0.5, Length.Unit.Inches))
			};

			// With several values the label shows the shared resource text, and with exactly one
			// it shows that value's caption. With none, an empty CustomLabel without the half-inch
			// offset was already returned.
			if (values.Count() > 1)
			{
				label.Text = DataBindingWizardResources.GaugeChartLabelText;
				return label;
			}

			label.Text = values.First().Caption;

			return label;
		}
	}
}
