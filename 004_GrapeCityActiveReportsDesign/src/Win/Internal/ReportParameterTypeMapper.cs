/*
 * Maps a CLR type to a page report parameter data type. Numeric types other than int, float,
 * double and decimal fall through to String, and so does a null type.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportParameterTypeMapper
    {
        public static ReportParameterDataType GetReportParameterDataType(Type type)
        {
            if (type == typeof(int))
                return ReportParameterDataType.Integer;
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                return ReportParameterDataType.Float;
            if (type == typeof(bool))
                return ReportParameterDataType.Boolean;
            return type == typeof(DateTime) ? ReportParameterDataType.DateTime : ReportParameterDataType.String;
        }
    }
}
