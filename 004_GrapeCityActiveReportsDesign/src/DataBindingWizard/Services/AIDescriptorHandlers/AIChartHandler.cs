/*
 * Turns chart definitions produced by the AI data-region builder into chart wizard models,
 * matching each referenced field name against the dataset's source fields. CreateChartViewModels
 * walks the definitions and builds one model per definition through CreateReportWizardViewModel.
 * It passes a model on only when ChartWizardModelValidator accepts it against the same source
 * fields. Building maps the chart type, categories, series with their layout, values and, for
 * gauges only, ranges; GetLayoutType translates the AI layout enum into the wizard's own.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using LayoutType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart.LayoutType;
using RangeSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel.RangeSettings;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers
{
    /// <summary>
    /// AI chart handler.
    /// </summary>
    internal static class AIChartHandler
    {
        /// <summary>
        /// Creates the report wizard view models.
        /// </summary>
        /// <param name="chartDefinitions">The chart descriptor.</param>
        /// <param name="sourceFields">The source fields.</param>
        /// <returns>Chart wizard choose view model.</returns>
        public static IEnumerable<ChartWizardModel> CreateChartViewModels(IEnumerable<ChartDefinition> chartDefinitions, FieldsSettingsModel sourceFields)
        {
            // This is an iterator, so nothing is built or validated until the caller enumerates
            // the result, and enumerating it twice builds fresh models each time. Definitions that
            // fail validation are dropped silently, so the result can be shorter than the input or
            // empty.
            foreach (var chartDefinition in chartDefinitions)
            {
                var chartViewModel = CreateReportWizardViewModel(chartDefinition, sourceFields);

                if (ChartWizardModelValidator.Validate(chartViewModel, sourceFields))
                {
                    yield return chartViewModel;
                }
            }
        }

        /// <summary>
        /// Builds the model without filtering. A field lookup that finds no match still produces a
        /// ChartSchemaField wrapping the FirstOrDefault result, and judging such gaps is left to
        /// the validator called by CreateChartViewModels.
        /// </summary>
        private static ChartWizardModel CreateReportWizardViewModel(ChartDefinition chartDefinitions, FieldsSettingsModel sourceFields)
        {
            var chartViewModel = new ChartWizardModel();

            chartViewModel.PlotType = ChartTypeMapper.Map(chartDefinitions.ChartType);

            chartViewModel.Description = chartDefinitions.Description;

            // The dataset name comes from the source fields, not the definition, so every model
            // built against one FieldsSettingsModel shares it.
            chartViewModel.DataSetName = sourceFields.DataSetName;

            // Categories are set only when the definition names a group-by field; otherwise
            // CategoriesSettings keeps the new model's default.
            if (chartDefinitions?.CategorySettings?.GroupBy is not null)
            {
                var categoriesSettings = new ChartDataGroupingsCategoriesModel();

                categoriesSettings.GroupBy = new ChartDataGroupingsBaseViewModel.ChartSchemaField(
                sourceFields.Fields.FirstOrDefault(x =>
                    x.SourceFieldName == chartDefinitions.CategorySettings.GroupBy.FieldName));

                chartViewModel.CategoriesSettings = categoriesSettings;
            }

            if (chartDefinitions?.SeriesSettings?.GroupBy is not null)
            {
                var seriesSettings = new ChartDataGroupingsSeriesModel();

                seriesSettings.GroupBy = new ChartDataGroupingsBaseViewModel.ChartSchemaField(
                sourceFields.Fields.FirstOrDefault(x =>
                    x.SourceFieldName == chartDefinitions.SeriesSettings.GroupBy.FieldName));
                // Cluster and Stack carry over to the series layout, and any other AI value
                // becomes None.
                seriesSettings.LayoutType = GetLayoutType(chartDefinitions.SeriesSettings.LayoutType);

                chartViewModel.SeriesSettings = seriesSettings;
            }

            var chartValuesList = new List<ChartValueBaseModel>();

            if (chartDefinitions.ChartValues is not null && chartDefinitions.ChartValues.Any())
            {
                foreach (var value in chartDefinitions.ChartValues)
                {
                    ChartValueBaseModel val;
                    // Range values need both a start and an end field and take no aggregate; all
                    // other value types use only the start field plus a mapped aggregate. A value
                    // missing a needed field name (null, empty or whitespace) is skipped rather
                    // than added. For example, a Range with Start set but End blank yields
                    // nothing.
                    if (value.ValueType == ValueType.Range)
                    {
                        if (string.IsNullOrWhiteSpace(value?.End?.FieldName))
                        {
                            continue;
                        }

                        if (string.IsNullOrWhiteSpace(value?.Start?.FieldName))
                        {
                            continue;
                        }

                        val = new ChartStartEndValueModel()
                        {
                            Caption = value.Caption,
                            StartField = new ChartDataGroupingsBaseViewModel.ChartSchemaField(sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == value.Start.FieldName)),
                            EndField = new ChartDataGroupingsBaseViewModel.ChartSchemaField(sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == value.End.FieldName))
                        };
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(value?.Start?.FieldName))
                        {
                            continue;
                        }

                        val = new ChartSimpleValueModel()
                        {
                            Aggregate = ChartAggregationMapper.Map(value.Aggregation),
                            Caption = value.Caption,
                            Field = new ChartDataGroupingsBaseViewModel.ChartSchemaField(sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == value.Start.FieldName))
                        };
                    }

                    chartValuesList.Add(val);
                }
            }

            // ValuesSettings is always assigned, with an empty list when no values were given or
            // all of them were skipped.
            var chartValues = new ChartValuesModel() { Values = chartValuesList };

            chartViewModel.ValuesSettings = chartValues;

            // A ranges model is always attached, but its Ranges list is filled only for gauge
            // plots with at least one range setting; other chart types ignore the definition's
            // ranges.
            var chartRanges = new ChartRangesModel();

            if (chartViewModel.PlotType == DvChartTemplateType.Gauge
                && chartDefinitions.RangeSettings is not null && chartDefinitions.RangeSettings.Any())
            {
                List<RangeSettings> rangesList = new List<RangeSettings>();

                foreach (var range in chartDefinitions.RangeSettings)
                {
                    // Ranges without a field are skipped, and Color is left null in each range
                    // that is kept.
                    if (range?.Field is null)
                    {
                        continue;
                    }
                    var rangeModel = new RangeSettings
                    {
                        Aggregate = ChartAggregationMapper.Map(range.Aggregation),
                        Color = null,
                        Name = range.Name,
                        SchemaField = new ChartDataGroupingsBaseViewModel.ChartSchemaField(sourceFields.Fields.FirstOrDefault(x => x.SourceFieldName == range.Field.FieldName)),
                    };

                    rangesList.Add(rangeModel);
                }

                chartRanges.Ranges = rangesList;
            }

            chartViewModel.ChartRangesSettings = chartRanges;

            return chartViewModel;
        }

        /// <summary>
        /// Maps the AI layout enum by name: Cluster to Cluster, Stack to Stack, and any other value
        /// to None.
        /// </summary>
        private static LayoutType GetLayoutType(GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder.LayoutType aiLayoutType)
        {
            switch (aiLayoutType)
            {
                case AI.Types.DataRegionsBuilder.LayoutType.Cluster:
                    return LayoutType.Cluster;
                case AI.Types.DataRegionsBuilder.LayoutType.Stack:
                    return LayoutType.Stack;
                default:
                    return LayoutType.None;
            }
        }
    }
}
