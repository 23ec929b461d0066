/*
 * Maps a page report item to the kind of data region builder that handles it. It compares the
 * item's exact runtime type against Tablix, the DV chart and Table, and rejects any other type.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools
{
    /// <summary>
    /// Provides a static method to determine if a report item is a data region.
    /// </summary>
    internal static class DataRegionBuilderTypeResolver
    {
        internal static DataRegionBuilderType GetReportItemType(this ReportItem reportItem)
        {
            if (reportItem == null)
                throw new ArgumentNullException(nameof(reportItem));
            // The match is on the exact type, so a subclass of Tablix, Chart or Table does not
            // match and throws.
            var type = reportItem.GetType();
            if(type == typeof(Tablix))
                return DataRegionBuilderType.Tablix;
            if(type == typeof(global::GrapeCity.ActiveReports.PageReportModel.DV.Chart))
                return DataRegionBuilderType.Chart;
            if(type == typeof(Table))
                return DataRegionBuilderType.Table;
            // Any other item, such as a text box, ends here with ArgumentOutOfRangeException.
            throw new ArgumentOutOfRangeException(nameof(reportItem));
        }
    }
}
