/*
 * Maps grouping settings to TablixGroup values, looking up each grouping field among the schema
 * fields to choose a date or a general format.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal static class TablixGroupingConverter
{
    private static TablixGroup Convert(TablixGroupingSettings type, IEnumerable<SchemaField> sourceFields)
    {
        // Null settings or a missing field value give an empty group and drop IncludeTotal. A
        // field absent from sourceFields keeps only IncludeTotal. Names match by exact ordinal
        // string equality, and the first match wins.
        if (type == null || type.FieldValue == null)
        {
            return new TablixGroup();
        }

        var field = sourceFields.FirstOrDefault(x => x.FieldName == type.FieldValue.FieldName);

        if (field == null)
        {
            return new TablixGroup() { IncludeTotal = type.IncludeTotal };
        }

        return new TablixGroup()
        {
            SourceFieldName = field.FieldName,
            FormatType = FieldTypeChecks.IsDateFieldType(field.FieldType) ? FormatType.Date : FormatType.General,
            IncludeTotal = type.IncludeTotal,
        };
    }

    internal static IEnumerable<TablixGroup> Convert(IEnumerable<TablixGroupingSettings> types, IEnumerable<SchemaField> sourceFields)
    {
        // The sequence is produced lazily: a null list yields nothing, and each element, null ones
        // included, yields exactly one group.
        if (types == null)
        {
            yield break;
        }

        foreach (var type in types)
        {
            yield return Convert(type, sourceFields);
        }
    }
}
