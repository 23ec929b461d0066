/*
 * Builds the pointers and the caption label of a gauge chart from the model's values that have the
 * Default value type. Both methods filter the values the same way, and BuildPointers turns each
 * such value into a pointer whose end is that value's aggregate expression.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class GaugePointerBuilder
    {
        private ChartDataRegion _model;

        public GaugePointerBuilder(ChartDataRegion model)
        {
            _model = model;
        }

        /// <summary>
        /// Runs lazily as an iterator, so the model is read only when the result is enumerated.
        /// With no Default values it yields a single null instead of an empty sequence.
        /// </summary>
        internal IEnumerable<Pointer> BuildPointers()
        {
            var values = _model.ValuesSettings.Values.Where(x => x.ValueType == DataBindingWizard.ViewModels.DataRegion.Chart.ChartValueType.Default).ToList();
            if (!values.Any())
            {
                yield return null;
            }

            foreach (var value in values)
            {
                yield return new Pointer
                {
                    End = ChartValueSeriesBuilder.GetExpressionValue(value as AggregateChartValue)
                };
            }
        }

        internal CustomLabel BuildLabel()
        {
            var values = _model.ValuesSettings.Values.Where(x => x.ValueType == DataBindingWizard.ViewModels.DataRegion.Chart.ChartValueType.Default);
            if (!values.Any())
            {
              return new CustomLabel();
            }
            // A single value uses its own caption as the label, and several values share the
            // resource text. The label is offset vertically by half an inch, converted to global
            // units.
            return new CustomLabel
            {
                Text = values.Count() > 1 ? DataBindingWizard.DataBindingWizardResources.GaugeChartLabelText : values.First().Caption,
                OffsetY = LengthUnitConverter.ConvertToGlobalUnits(new PageReportModel.Length(0.5, PageReportModel.Length.Unit.Inches))
            };
        }
    }
}
