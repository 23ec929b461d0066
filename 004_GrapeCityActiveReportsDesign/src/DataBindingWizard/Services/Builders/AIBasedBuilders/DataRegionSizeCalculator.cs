/*
 * Works out the width and height for a new chart, table or tablix, and evens out row sizes of
 * generated tables and tablixes. The size depends on the flag passed at construction. When the
 * flag is set, each region type's fixed default width and height are used. Otherwise the width is
 * the report workspace width taken from page settings, and the height comes from the report type
 * and page settings. Both values are then converted to global units and wrapped in a
 * ComponentSize. GetDefaultSize is a shortcut that uses the flag with no page settings.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Ai;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;

    internal class DataRegionSizeCalculator : IDataRegionSizeCalculator
    {
        /// <summary>
        /// When true, page settings and report type are ignored and the helpers' default sizes are
        /// used.
        /// </summary>
        private readonly bool _isDndApiCall;
        /// <summary>
        /// May be null; it is only read when the flag is false.
        /// </summary>
        private readonly PageSettings _pageSettings;
        /// <summary>
        /// Only used for heights when the flag is false. It defaults to RdlMultiSection.
        /// </summary>
        private readonly ReportWizardReportType _reportType;

        internal DataRegionSizeCalculator(bool isDndApiCall, PageSettings pageSettings = null, ReportWizardReportType reportType = ReportWizardReportType.RdlMultiSection)
        {
            _isDndApiCall = isDndApiCall;
            _pageSettings = pageSettings;
            _reportType = reportType;
        }

        public ComponentSize GetComponentSize(DataRegionBuilderType dataRegionType)
        {
            AI.Reporting.DataRegions.Models.ComponentSize componentSize;
            // All three branches pick width and height the same way and differ only in the helper
            // class they use.
            switch (dataRegionType)
            {
                case DataRegionBuilderType.Chart:
                    var chartReportWidth = _isDndApiCall ? ChartHelpers.GetDefaultWidth() : ReportHelpers.CalculateReportWorkspaceWidth(_pageSettings);
                    var chartReportHeight = _isDndApiCall ? ChartHelpers.GetDefaultHeight() : ChartHelpers.CalculateChartHeight(_reportType, _pageSettings);
                    componentSize = new AI.Reporting.DataRegions.Models.ComponentSize(
                        UnitConverter.ConvertToGlobalUnits(chartReportWidth),
                        UnitConverter.ConvertToGlobalUnits(chartReportHeight));
                    break;
                case DataRegionBuilderType.Table:
                    var tableReportWidth = _isDndApiCall ? TableHelpers.GetDefaultWidth() : ReportHelpers.CalculateReportWorkspaceWidth(_pageSettings);
                    var tableReportHeight = _isDndApiCall ? TableHelpers.GetDefaultHeight() : TableHelpers.CalculateTableHeight(_reportType, _pageSettings);
                    componentSize = new AI.Reporting.DataRegions.Models.ComponentSize(
                        UnitConverter.ConvertToGlobalUnits(tableReportWidth),
                        UnitConverter.ConvertToGlobalUnits(tableReportHeight));
                    break;
                case DataRegionBuilderType.Tablix:
                    var tablixReportWidth = _isDndApiCall ? TablixHelper.GetDefaultWidth() : ReportHelpers.CalculateReportWorkspaceWidth(_pageSettings);
                    var tablixReportHeight = _isDndApiCall ? TablixHelper.GetDefaultHeight() : TablixHelper.CalculateTablixHeight(_reportType, _pageSettings);
                    componentSize = new AI.Reporting.DataRegions.Models.ComponentSize(
                        UnitConverter.ConvertToGlobalUnits(tablixReportWidth),
                        UnitConverter.ConvertToGlobalUnits(tablixReportHeight));
                    break;
                // Any other region type has no size rule, so it throws
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataRegionType));
            }

            return componentSize;
        }

        /// <summary>
        /// Uses the default-size path, so no page settings are needed. AiDataRegionsBuilder calls
        /// this when no calculator was injected.
        /// </summary>
        internal static ComponentSize GetDefaultSize(DataRegionBuilderType dataRegionType)
        {
            var calculator = new DataRegionSizeCalculator(true);
            return calculator.GetComponentSize(dataRegionType);
        }

        /// <summary>
        /// Table is tested before Tablix, and each goes to its own normalizer. Items of any other
        /// type are returned as given.
        /// </summary>
        public ReportItem NormalizeRowSizes(ReportItem item)
        {
            return item is Table table
                ? TableRowSizeNormalizer.Normalize(table)
                : item is Tablix tablix
                    ? TablixRowSizeNormalizer.Normalize(tablix)
                    : item;
        }
    }
}
