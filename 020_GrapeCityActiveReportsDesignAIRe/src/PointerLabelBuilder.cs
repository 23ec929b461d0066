/*
 * Builds gauge-style pointer and label settings from the chart model's Start-type values. It
 * produces one pointer per such value and one custom label whose text depends on how many of those
 * values exist.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal class PointerLabelBuilder
	{
		private ChartDefinition _model;
		private ConverterSettings _converterSettings;

		public PointerLabelBuilder(ChartDefinition model, ConverterSettings converterSettings)
		{
			_model = model;
			_converterSettings = converterSettings;
		}

		internal IEnumerable<Pointer> BuildPointers()
		{
			var values = _model.ChartValues.Where(x => x.ValueType == ValueType.Start).ToList();
			if (values.Count == 0)
			{
				yield break;
			}

			foreach (var value in values)
			{
				yield return new Pointer
				{
					End = ValueSeriesBuilder.GetExpressionValue(value),
				};
			}
		}

		internal CustomLabel BuildLabel()
		{
			// At most two Start values are taken, since the label only needs to know whether there
			// are one or several. With two or more values the text is the shared default gauge
			// label, and with exactly one it is that value's caption. The label is offset by half
			// an inch vertically, converted to the configured measurement units.
			var values = (from x in _model.ChartValues where x.ValueType == ValueType.Start select x).Take(2).ToList();
			if (!values.Any())
			{
				return new CustomLabel();
			}

			return new CustomLabel
			{
				Text = values.Count > 1 ? ReportDefaults.GaugeChartLabelText : values[0].Caption,
				OffsetY = UnitConverter.ConvertToUnit(new Length(0.5, Length.Unit.Inches), _converterSettings.MeasurementUnits),
			};
		}
	}
}
