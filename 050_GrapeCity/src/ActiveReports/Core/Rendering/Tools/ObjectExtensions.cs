/*
 * Classifies a boxed value as numeric when it is one of the built-in integer, floating-point or
 * decimal types.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Tools
{
    /// <summary>
    /// Helper class to unify opers on numbers
    /// </summary>

    public static class ObjectExtensions
    {
        /// <summary>
        /// These are exact type tests only: null, char, bool and numeric strings all return false.
        /// </summary>
        public static bool IsNumber(this object value)
        {
            return value is sbyte
                   || value is byte
                   || value is short
                   || value is ushort
                   || value is int
                   || value is uint
                   || value is long
                   || value is ulong
                   || value is float
                   || value is double
                   || value is decimal;
        }
    }
}
