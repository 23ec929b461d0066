using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
    /// <summary>
    /// Define the model of the wizard for charts
    /// </summary>
    internal class ChartWizardModel : WizardBaseModel
    {
        /// <summary>
        /// Settings for store chart groupings categories
        /// </summary>
        public ChartDataGroupingsCategoriesModel CategoriesSettings { get; set; }

        /// <summary>
        /// Settings for store chart groupings series
        /// </summary>
        public ChartDataGroupingsSeriesModel SeriesSettings { get; set; }

        /// <summary>
        /// Settings for store gauge ranges
        /// </summary>
        public ChartRangesModel ChartRangesSettings { get; set; }

        /// <summary>
        /// Current plot type
        /// </summary>
        public DvChartTemplateType PlotType { get; set; }


        /// <summary>
        /// Root style node
        /// </summary>
        public IStyleNode StylesRootNode { get; set; }

        /// <summary>
        /// Selected data set name
        /// </summary>
        public string DataSetName { get; set; }

        /// <summary>
        /// Settings for store chart values
        /// </summary>
        public ChartValuesModel ValuesSettings { get; set; }

        /// <summary>
        /// Gets data region type.
        /// </summary>
        public override DataRegionType? DataRegionType => ViewModels.DataRegionType.Chart;
    }

    /// <summary>
    /// Settings for store chart group categories group
    /// </summary>
    internal class ChartDataGroupingsCategoriesModel
    {
        /// <summary>
        /// Sorting of groups
        /// </summary>
        public SortingType Sorting { get; set; }

        /// <summary>
        /// Field to which grouping is done
        /// </summary>
        public ISchemaField GroupBy { get; set; }

    }

    /// <summary>
    /// Settings for store chart series grouping
    /// </summary>
    internal class ChartDataGroupingsSeriesModel
    {
        /// <summary>
        /// Sorting of groups
        /// </summary>
        public SortingType Sorting { get; set; }

        /// <summary>
        /// Field to which grouping is done
        /// </summary>
        public ISchemaField GroupBy { get; set; }

        /// <summary>
        /// Type of layout grouping data for Radar plot type
        /// </summary>
        public LayoutType LayoutType { get; set; }
    }

    /// <summary>
    /// Root model for store value settings.
    /// </summary>
    internal class ChartValuesModel
    {
        /// <summary>
        /// Gets collection of values.
        /// </summary>
        public IEnumerable<ChartValueBaseModel> Values { get; set; }
    }

    /// <summary>
    /// Base model for value.
    /// </summary>
    internal abstract class ChartValueBaseModel
    {
        /// <summary>
        /// Gets type of value.
        /// </summary>
        public abstract ChartValueType ValueType { get; }

        /// <summary>
        /// Gets or sets caption of value.
        /// </summary>
        public string Caption { get; set; }

    }

    /// <summary>
    /// Model for store simple chart value settings.
    /// </summary>
    internal class ChartSimpleValueModel : ChartValueBaseModel
    {
        /// <summary>
        /// Gets ar sets aggregate type for value.
        /// </summary>
        public AggregateType Aggregate { get; set; }

        /// <summary>
        /// Gets or sets value of value.
        /// </summary>
        public ISchemaField Field { get; set; }

        /// <summary>
        /// Gets type of value.
        /// </summary>
        public override ChartValueType ValueType => ChartValueType.Default;
    }

    /// <summary>
    /// Model for store chart range value settings.
    /// </summary>
    internal class ChartStartEndValueModel : ChartValueBaseModel
    {
        /// <summary>
        /// Gets or sets start value.
        /// </summary>
        public ISchemaField StartField { get; set; }

        /// <summary>
        /// Gets or sets end value.
        /// </summary>
        public ISchemaField EndField { get; set; }





        /// <summary>
        /// Gets type of value.
        /// </summary>
        public override ChartValueType ValueType => ChartValueType.Range;
    }
}
