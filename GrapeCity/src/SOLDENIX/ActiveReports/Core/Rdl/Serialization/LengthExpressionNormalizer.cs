/*
 * Removes spaces from constant length expressions, so "2 in" is parsed again as "2in".
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    static class LengthExpressionNormalizer
    {
        public static ExpressionInfo NormalizeLengthExpression(this ExpressionInfo ei)
        {
            // Null, empty, inherited and non-constant expressions are returned unchanged.
            if (ei != null && !ei.IsEmptyString && !ei.IsInheritedValue() && ei.IsConstant)
            {
                return ExpressionInfo.Parse(ei.ToString().Replace(" ", ""));
            }

            return ei;
        }
    }
}
