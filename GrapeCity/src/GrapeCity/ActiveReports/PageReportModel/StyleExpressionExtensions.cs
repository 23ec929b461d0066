/*
 * Tests whether an expression's text is the word Inherit.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public static class StyleExpressionExtensions
    {
        public static bool IsInheritedValue(this ExpressionInfo value)
        {
            // Null yields false, and the match ignores case, so "INHERIT" and "inherit" both
            // return true.
            return value != null && string.Equals(value.ToString(), "Inherit", StringComparison.OrdinalIgnoreCase);
        }
    }
}
