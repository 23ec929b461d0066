/*
 * Builds default encoding fields for a plot chart's value slot. Range, stock and Gantt types get a
 * complex field with named parts, and every other type gets a simple field. CreateEncodingField
 * tries the complex builder first and falls back to the simple one. Each item defaults to the
 * expression Value{n}, where n is derived from the slot index so that slots get distinct names.
 * Only the first item takes the caller's expression.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DvEncodingField = GrapeCity.ActiveReports.PageReportModel.DV.EncodingField;
using DvSimpleField = GrapeCity.ActiveReports.PageReportModel.DV.SimpleField;
using DvComplexField = GrapeCity.ActiveReports.PageReportModel.DV.ComplexField;
using DvFieldItem = GrapeCity.ActiveReports.PageReportModel.DV.FieldItem;
using DvPlotChartType = GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal static class EncodingFieldExtensions
    {
        private static DvFieldItem DefaultValue(ExpressionInfo? info, int index)
        {
            // A null or empty expression becomes the placeholder Value{index}, so index 3 gives
            // Value3.
            if (info == null || info.IsEmptyString)
            {
                info = ExpressionInfo.FromString($"Value{index}");
            }
            return new DvFieldItem(info);
        }

        internal static DvComplexField? CreateComplexValue(DvPlotChartType type, ExpressionInfo? info, int index)
        {
            switch (type)
            {
                // Range types use two consecutive numbers per slot: index 1 gives lower Value2
                // (unless info is set) and upper Value3.
                case DvPlotChartType.RangeArea:
                case DvPlotChartType.RangeBar:
                case DvPlotChartType.RangeColumn:
                case DvPlotChartType.RangeLine:
                    return new DvComplexField()
                    {
                        Items = new Dictionary<string, DvFieldItem>()
                        {
                            {"lower", DefaultValue(info, index*2) },
                            {"upper", DefaultValue(null, index*2+1) }
                        }
                    };
                // Stock types use four numbers per slot, so index 1 maps high, low, open and close
                // to Value4 through Value7.
                case DvPlotChartType.Stock:
                case DvPlotChartType.CandleStickStock:
                    return new DvComplexField()
                    {
                        Items = new Dictionary<string, DvFieldItem>()
                        {
                            {"high", DefaultValue(info, index*4) },
                            {"low", DefaultValue(null, index*4+1) },
                            {"open", DefaultValue(null, index*4+2) },
                            {"close", DefaultValue(null, index*4+3) }
                        }
                    };
                // Gantt uses three numbers per slot under the keys high, low and close, so index 2
                // gives Value6, Value7 and Value8.
                case DvPlotChartType.Gantt:
                    return new DvComplexField()
                    {
                        Items = new Dictionary<string, DvFieldItem>()
                        {
                            {"high", DefaultValue(info, index*3) },
                            {"low", DefaultValue(null, index*3+1) },
                            {"close", DefaultValue(null, index*3+2) }
                        }
                    };
            }
            // Null tells CreateEncodingField to build a simple field instead.
            return null;
        }

        internal static DvSimpleField CreateSimpleValue(DvPlotChartType type, ExpressionInfo? info, int index)
        {
            return new DvSimpleField()
            {
                Items = type switch
                {
                    DvPlotChartType.ErrorBar or
                    DvPlotChartType.Polygon or
                    DvPlotChartType.PowerfulLine or
                    DvPlotChartType.Text => new Collection<DvFieldItem>()
                    {
                        DefaultValue(info, index*2),
                        DefaultValue(null, index * 2 + 1)
                    },
                    _ => new Collection<DvFieldItem>()
                    {
                        DefaultValue(info, index)
                    },
                }
            };
        }
        internal static DvEncodingField CreateEncodingField(DvPlotChartType type, ExpressionInfo? info, int index)
        {
            DvEncodingField? encoding = CreateComplexValue(type, info, index);
            encoding ??= CreateSimpleValue(type, info, index);
            return encoding;
        }
    }
}
