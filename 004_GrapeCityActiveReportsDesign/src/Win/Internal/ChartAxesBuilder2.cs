/*
 * Derives the X and Y axis settings of a chart template. Build first lets an optional base builder
 * produce the template, then SetAxesSettings switches an axis to a date format when the grouping
 * field bound to it, or any chart value field, has a date type. ChartYAxisBuilder is a separate
 * step that turns off the Y axis labels and places the axis at the cross position. Both builders
 * return the same template instance they changed, or the one they received when it has no axis, so
 * their results can be passed on to the next step.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ChartTemplateContext = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext;
    internal class ChartAxesBuilder2 : ChartTemplateBuilderBase
    {
        private ChartTemplateContext _template;
        private ChartDataRegion _model;
        /// <summary>
        /// Optional builder that runs first; when it is set, its result replaces the template given
        /// to the constructor.
        /// </summary>
        private ChartTemplateBuilderBase _baseBuilder;

        public ChartAxesBuilder2(ChartTemplateContext template, ChartDataRegion model, ChartTemplateBuilderBase baseBuilder)
        {
            _template = template;
            _model = model;
            _baseBuilder = baseBuilder;
        }

        public ChartTemplateContext Build()
        {
            if (_baseBuilder != null)
            {
                _template = _baseBuilder.Build();
            }

            return SetAxesSettings();
        }

        private ChartTemplateContext SetAxesSettings()
        {
            if (_template?.AxisX == null)
                return _template;

            // The X axis gets a date format only when the plot has a category grouping. For
            // example, categories grouped by an order date field, or any range value whose end
            // field is a date, give AxisX the date format expression.
            if (_template.Plot.CategoryGroupings.FirstOrDefault() != null)
            {
                if (FieldTypeHelper.IsDateFieldType(_model.CategoriesSettings?.GroupBy?.DataType) || IsContainsDateValue())
                {
                    _template.AxisX.Format = ColumnFormatting.CreateFormatExpression(FormatType.Date);
                }
            }

            // A missing Y axis stops processing here, after the X axis may already have been
            // formatted.
            if (_template?.AxisY == null)
                return _template;

            // Uses the same value check as the X axis, so a date typed value field formats both
            // axes when both have groupings.
            if (_template.Plot.DataSeries.FirstOrDefault() != null)
            {
                if (FieldTypeHelper.IsDateFieldType(_model.SeriesSettings?.GroupBy?.DataType) || IsContainsDateValue())
                {
                    _template.AxisY.Format = ColumnFormatting.CreateFormatExpression(FormatType.Date);
                }
            }

            return _template;
        }

        /// <summary>
        /// Returns true as soon as one aggregate value's field, or either field of a range value,
        /// has a date type. Other value kinds are skipped, and missing value settings give false.
        /// </summary>
        private bool IsContainsDateValue()
        {
            if (_model.ValuesSettings == null)
                return false;

            foreach (var value in _model.ValuesSettings.Values)
            {
                if (value is AggregateChartValue simpleValue)
                {
                    if (FieldTypeHelper.IsDateFieldType(simpleValue.Field?.DataType))
                        return true;
                }

                if (value is RangeChartValue advancedValue)
                {
                    if (FieldTypeHelper.IsDateFieldType(advancedValue.StartField?.DataType) ||
                        FieldTypeHelper.IsDateFieldType(advancedValue.EndField?.DataType)
                    )
                        return true;
                }
            }

            return false;
        }
    }

    internal sealed class ChartYAxisBuilder : ChartTemplateBuilderBase {
        private ChartTemplateContext _template;

        public ChartYAxisBuilder(ChartTemplateContext template)
        {
            _template = template;
        }

        public ChartTemplateContext Build()
        {
            if (_template?.AxisY == null)
                return _template;

            _template.AxisY.Labels = false;
            _template.AxisY.Position = AxisPosition.Cross;

            return _template;
        }
    }
}
