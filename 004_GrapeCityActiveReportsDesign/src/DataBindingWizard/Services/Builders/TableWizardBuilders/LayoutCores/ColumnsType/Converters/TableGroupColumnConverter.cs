/*
 * Converts one table grouping into the column settings used by the columns layout. A null grouping
 * gives settings carrying only the merge policy. Otherwise the field, type and sorting are copied,
 * and the header text is derived from the field name. The format is Date for date-typed fields and
 * General for all others.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Converters
{
    internal static class TableGroupColumnConverter
    {
        /// <summary>
        /// mergePolicy defaults to the enum's zero value and is applied in both the null and the
        /// non-null case.
        /// </summary>
        internal static GroupColumnSettings Convert(TableGroupingSettings type, MergePolicy mergePolicy = default)
        {
            if (type == null)
            {
                return new GroupColumnSettings(mergePolicy);
            }

            var settings = new GroupColumnSettings(mergePolicy)
            {
                SourceFieldName = type.SourceFieldName,
                SourceFieldType = type.SourceFieldType,
                SortingItem = type.SortingItem,
                HeaderText = CamelCaseConverter.CamelCaseConverter.Convert(type.SourceFieldName),
                FormatType = CommonTools.SchemaFieldTypeResolver.IsDateFieldType(type.SourceFieldType)
                    ? FormatType.Date
                    : FormatType.General,
            };

            return settings;
        }
    }
}
