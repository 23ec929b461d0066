/*
 * Extension methods that copy value settings into TablixCellValue objects and take the field name
 * as the expression.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal static class TablixValueConverter
{
    internal static TablixCellValue Convert(this TablixValueSettingsModel type)
    {
        if (type == null)
        {
            // A null setting gives a default value, and a null FieldValue leaves ExpressionValue
            // null.
            return new TablixCellValue();
        }

        return new TablixCellValue
        {
            AggregateType = type.AggregateType,
            FormatType = type.FormatType,
            ExpressionValue = type.FieldValue?.FieldName,
        };
    }

    internal static IEnumerable<TablixCellValue> Convert(this IEnumerable<TablixValueSettingsModel> types)
    {
        // Unlike the grouping converter, a null sequence is not checked here, so Count throws once
        // enumeration starts; null elements map to default values.
        for (int i = 0; i < types.Count(); i ++)
        {
            yield return types.ElementAt(i).Convert();
        }
    }
}
