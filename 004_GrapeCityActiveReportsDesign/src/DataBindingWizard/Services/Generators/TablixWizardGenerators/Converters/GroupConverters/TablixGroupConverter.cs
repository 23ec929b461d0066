/*
 * Maps the wizard's grouping settings onto GroupValue instances. A null setting yields a
 * GroupValue with all default properties. Only the source field, sorting, totals, paging and
 * expand/collapse options are copied across. GroupName, HeaderText, InternalGroups and
 * AlignmentType are left at their defaults. FormatType becomes Date when the source field type
 * resolves as a date, and General otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixGrouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;


namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Converters.GroupConverters
{
    internal static class TablixGroupConverter
    {
        internal static GroupValue Convert(TablixGroupingSettings type)
        {
            if (type == null)
            {
                return new GroupValue();
            }

            return new GroupValue
            {
                SourceFieldName = type.SourceFieldName,
                FormatType = SchemaFieldTypeResolver.IsDateFieldType(type.SourceFieldType) ? FormatType.Date : FormatType.General,
                SortingItem = type.SortingItem,
                DisplayTotalBeforeGroup = type.DisplayTotalRowFirst,
                IncludeTotal = type.IncludeTotalRow,
                StartGroupOnNewPage = type.StartGroupOnNewPage,
                ExpandCollapseGroup = type.ExpandCollapseGroup
            };
        }

        internal static IEnumerable<GroupValue> Convert(IEnumerable<TablixGroupingSettings> types)
        {
            // Conversion is deferred: each item is converted only as the caller iterates. Count
            // and ElementAt walk the source sequence again on every step unless it is an indexed
            // collection.
            for (int i = 0; i < types.Count(); i++)
            {
                yield return Convert(types.ElementAt(i));
            }
        }
    }
}
