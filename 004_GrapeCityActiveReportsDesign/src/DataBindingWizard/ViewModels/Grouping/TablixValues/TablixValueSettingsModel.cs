/*
 * A plain field bag for one tablix value: the source field name plus the chosen format, aggregate
 * and display types as enum values.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues
{
    internal class TablixValueSettingsModel
    {
        internal string SourceFieldName;
        internal FormatType FormatType;
        internal AggregateType AggregateType;
        internal DisplayType DisplayType;
    }
}
